// Replaces the maker's UI kit: the names of the icons the kit can draw.
namespace Privivan.Blazor.Components.Icon;

public enum Icons
{
    Absent, Account, Accounting, Add, Alert, Alert_1, Apps, ArrowCircleHighLight, ArrowDown, ArrowForward, ArrowLeft,
    ArrowRight, ArrowUpward, ARROW_NEXT, BiddingBox, Bill, Box, Build, BusinessCenter, Calendar, CalendarEnd,
    CalendarRange, CalendarRenew, Cancel, CancelFilter, Check, CheckCircle, Checkmark, ChevronDown, ChevronLeft,
    ChevronRight, ChevronUp, CircleSelect, Clock_white, Close, Cloud, Coins_white, Collaborators, Company,
    Computer_white, Console, Cookie, Copy, CorporateFare, CreateNewFolder, Createadminpanel, CreditCard,
    Credit_note_white, CupCrush, CustomerUpdate, CustomerWithoutServices, Delete, Desktop, Document, done, Download,
    DownloadSelector, Drive, Edit, Email, Envelope, Envelope_white, Error, Exclamation, ExpandMore, Extension,
    ExternalLink, EXTERNAL_LINK, Eye, Facebook, Female_person_white, Filter, FilterAltOff, FilterList, FilterOff, First,
    FlashlightOn, FolderOpen, FolderShared, Folder_white, Gear_white, Globe, Group, GroupAdd, Help, Horizon, Hourglass,
    Hourglass_white, Hubbix, IconBasket, Info, InformationCircle, Instagram, Key, KeyboardArrowDown, KeyboardArrowUp,
    Language, LeftAngle, License, Link, LinkOff, LocalTaxi, Location, Lock, LockAccess, Logout, Mail, ManageAccounts,
    material_design_arrow_forward, material_design_play_visibility_off, material_design_visibility, Menu, Message,
    Money_Off_Csred, NewBubble, NewReleases, Notification, Notifications, Nuage, OpenBook, OpenInNew, OpenPerson, PC,
    Pen, People, People_teamwork_white, Peoples_white, Person, PersonAdd, PersonPin, Person_Informations, Phone,
    Price_tag_white, Puzzle_screen_white, Question, Refresh, RightAngle, Sales, School, Search, SearchOff, SecureLogin,
    Settings, Settings_white, size, Star, StarOutline, Status, Store, Success, SupportAgent, SwapHoriz, Technical,
    TechnicalSales, Tip, TotalPart, Unlock, UploadFile, USER, User3, UserEdit, UserOff, UserProfil, User_white, Users,
    Visibility, Warning, WhatsNew, Widgets, Youtube,
}
