/*
 * Modal kinds with aliases. Success shares Ok's value of 1, and Information, Info and Infos share
 * Informations' value of 2. Warning therefore continues at 3, and each later member counts up by
 * one from there.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum ModalType
{
    None,
    Ok,
    Success = Ok,
    Informations,
    Information = Informations,
    Info = Informations,
    Infos = Informations,
    Warning,
    Error,
    Security,
    ActionModal,
    BackCancel,
    Bool,
    Close,
    Confirm,
    Confirmation,
    Customer,
    Danger,
    Default,
    Delete,
    Emphasis,
    Form,
    Full,
    Loader,
    Loading,
    Medium,
    Modal,
    NoState,
    OkCancel,
    Primary,
    Question,
    Secondary,
    Small,
    Standard,
    TerminateContract,
    Validate,
    ValidateCancel,
    WithBottomButton,
    YesNo,
    YesNoCancel,
    YesNoViewDefined
}
