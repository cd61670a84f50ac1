/*
 * Validates, formats and classifies phone numbers with the libphonenumber port, and supplies a
 * fixed list of countries with their dialling identifiers. IsValid is the gate for the formatting
 * and mobile checks: both call it first, then parse the same input again with the same region
 * rule, which is "FR" when the caller gives no country and otherwise the upper-cased country code.
 * GetCountryCode works the other way round, deriving a region from a number written in
 * international form. No state is kept between calls beyond the library's shared PhoneNumberUtil
 * instance, so the methods can be called in any order.
 */
using PhoneNumbers;
using System;
using System.Collections.Generic;

namespace Discovery.BusinessLogic.Services.PhoneService
{
    /// <summary>
    /// Stateless static helper; every public method fetches PhoneNumberUtil.GetInstance() itself
    /// rather than caching it in a field, so there is no initialisation order to respect.
    /// </summary>
    public static class PhoneValidator
    {
        /// <summary>
        /// Returns true only when the library both parses the text and judges it a valid number for
        /// the resolved region; a parse failure gives false rather than an exception.
        /// </summary>
        public static bool IsValid(string phoneNumber, string countryCode)
        {
            // A null or empty country falls back to France, so "0612345678" with no country is
            // read as a French national number. A number starting with "+" carries its own calling
            // code, and the library then ignores this default region.
            countryCode = string.IsNullOrEmpty(countryCode) ? "FR" : countryCode;

            // GetInstance hands back the library's shared instance, so calling it on every request
            // is cheap after the first load of its metadata.
            PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

            try
            {
                // libphonenumber keys its regions by upper-case codes such as "FR"; lower-case
                // input like the "fr" codes in GetCountriesForPhone would not match a region
                // without this ToUpperInvariant call.
                PhoneNumber phoneNumberToVerifyStateObject = phoneUtil.Parse(phoneNumber, countryCode.ToUpperInvariant());
                // Parsing only extracts a country code and digits; IsValidNumber also checks
                // length and number prefixes against the region's metadata, so a short string of
                // digits can parse yet still yield false here.
                return phoneUtil.IsValidNumber(phoneNumberToVerifyStateObject);
            }
            catch (NumberParseException)
            {
                // Only NumberParseException is turned into false; any other exception type from
                // the library still propagates to the caller.
                return false;
            }
        }

        /// <summary>
        /// Derives the region from the number alone and returns it as the library's upper-case code
        /// (for example "FR"). An empty string is returned whenever no region can be trusted: blank
        /// input, unparsable input or a number the library does not accept as valid.
        /// </summary>
        public static string GetCountryCode(string phoneNumber)
        {
            // The empty string doubles as the single "unknown" result for every failure path
            // below, so callers test for empty rather than for null.
            string country = string.Empty;
            // Blank input returns early so the parser is never called with nothing to read.
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return country;

            try
            {
                PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                // With a null default region the parser has no region to fall back on, so only
                // numbers in international form, such as "+33612345678", can succeed; a national
                // form like "0612345678" throws and ends in the empty result.
                PhoneNumber parsedNumber = phoneUtil.Parse(phoneNumber, null);
                // The validity check stops a number with a known calling code but a wrong length
                // or prefix from being reported as belonging to a region.
                if (!phoneUtil.IsValidNumber(parsedNumber))
                    return country;
                // Where several regions share one calling code, the library picks the region whose
                // number patterns match; a valid "+1" number may come back as "US" or "CA". The
                // result is upper-case, while the Code values in GetCountriesForPhone are
                // lower-case, so comparing the two needs a case-insensitive match.
                return phoneUtil.GetRegionCodeForNumber(parsedNumber);
            }
            catch (NumberParseException)
            {
                // Reached when the text is not a number at all or lacks the leading "+" that a
                // null region requires.
                return country;
            }
        }

        /// <summary>
        /// Reformats a valid number in the requested library format with all spaces removed; any
        /// input that is blank or fails IsValid comes back exactly as given, so callers cannot tell
        /// a formatted result from a pass-through without comparing the two strings.
        /// </summary>
        public static string GetFormattedPhoneNumber(string phoneNumber, string countryCode, PhoneNumberFormat phoneNumberFormat)
        {
            // IsValid resolves the region with the same fallback, so the number is parsed once
            // there and once more below. A null phoneNumber is returned as null by this early
            // exit.
            if (string.IsNullOrWhiteSpace(phoneNumber) || !IsValid(phoneNumber, countryCode))
                return phoneNumber;
            // The parse below repeats the region rule used in IsValid, so a number that passed
            // validation parses to the same value here.
            PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
            try
            {
                // The region is upper-cased for the same reason as in IsValid. A null or empty
                // countryCode falls back to France, as in IsValid.
                PhoneNumber parsedNumber = phoneUtil.Parse(phoneNumber, string.IsNullOrEmpty(countryCode) ? "FR" : countryCode.ToUpperInvariant());
                // The library's spaced output is compacted. For a French mobile, INTERNATIONAL
                // gives "+33 6 12 34 56 78" and becomes "+33612345678", NATIONAL gives "06 12 34
                // 56 78" and becomes "0612345678", and E164 is already unspaced. Only spaces are
                // removed, so characters such as the hyphens of the RFC3966 form remain.
                return RemoveWhiteSpace(phoneUtil.Format(parsedNumber, phoneNumberFormat));
            }
            catch (NumberParseException)
            {
                // After IsValid has accepted the same input with the same region this parse should
                // not throw; the catch still keeps the promise of returning the input rather than
                // an exception.
                return phoneNumber;
            }
        }

        /// <summary>
        /// Gives a three-way answer: null when the number is blank or invalid, true when the
        /// library types it as MOBILE, and false for every other type.
        /// </summary>
        public static bool? IsMobilePhone(string phoneNumber, string countryCode)
        {
            // Invalid numbers give null rather than false, so false always means "valid but not a
            // mobile".
            if (string.IsNullOrWhiteSpace(phoneNumber) || !IsValid(phoneNumber, countryCode))
                return null;
            // The same shared library instance as in the other methods.
            var phoneUtil = PhoneNumberUtil.GetInstance();
            try
            {
                // The same region rule as IsValid, with France for a missing country and an
                // upper-cased code otherwise, so the type is read from the number that was just
                // validated.
                var numberProto = phoneUtil.Parse(phoneNumber, string.IsNullOrEmpty(countryCode) ? "FR" : countryCode.ToUpperInvariant());
                // Only an exact MOBILE match counts; a number the library types as
                // FIXED_LINE_OR_MOBILE, as it does for regions where the two cannot be told apart,
                // gives false.
                return phoneUtil.GetNumberType(numberProto) == PhoneNumberType.MOBILE;
            }
            catch (Exception)
            {
                // Unlike the other methods this catches every exception type, so any failure
                // during parsing or typing becomes null.
                return null;
            }
        }

        /// <summary>
        /// Strips only the ordinary space character; tabs and other whitespace characters stay.
        /// Null is handed back unchanged so the Replace call is never made on it.
        /// </summary>
        private static string RemoveWhiteSpace(string word)
        {
            // Guards the Replace call, which cannot be made on a null string.
            if (word is null)
                return word;
            return word.Replace(" ", string.Empty);
        }
        /// <summary>
        /// Builds the country picker data: each entry pairs a lower-case two-letter Code with a
        /// display Name and a numeric InternationalIdentifier. A fresh set is created on every
        /// call, so a caller may add or remove entries without affecting other callers.
        /// </summary>
        public static HashSet<CountryPhoneDto> GetCountriesForPhone()
        {
            // HashSet does not promise to enumerate in insertion order, so the order of the Add
            // calls below is not something consumers can rely on for display.
            HashSet<CountryPhoneDto> countries = new HashSet<CountryPhoneDto>();

            // The Code values are lower-case; IsValid, GetFormattedPhoneNumber and IsMobilePhone
            // upper-case whatever they receive, so a Code can be passed to them directly. The
            // first five entries are added ahead of the alphabetical run that follows.
            countries.Add(new CountryPhoneDto { Code = "fr", Name = "France", InternationalIdentifier = 33 });
            countries.Add(new CountryPhoneDto { Code = "es", Name = "Spain (España)", InternationalIdentifier = 34 });
            countries.Add(new CountryPhoneDto { Code = "ma", Name = "Morocco (‫المغرب‬‎)", InternationalIdentifier = 212 });
            countries.Add(new CountryPhoneDto { Code = "ci", Name = "Côte d’Ivoire", InternationalIdentifier = 225 });
            countries.Add(new CountryPhoneDto { Code = "ch", Name = "Switzerland (Schweiz)", InternationalIdentifier = 41 });
            // From here the entries follow the English country name alphabetically, with the
            // native name in parentheses where one is given.
            countries.Add(new CountryPhoneDto { Code = "af", Name = "Afghanistan (‫افغانستان‬‎)", InternationalIdentifier = 93 });
            countries.Add(new CountryPhoneDto { Code = "al", Name = "Albania (Shqipëri)", InternationalIdentifier = 355 });
            countries.Add(new CountryPhoneDto { Code = "dz", Name = "Algeria (‫الجزائر‬‎)", InternationalIdentifier = 213 });
            countries.Add(new CountryPhoneDto { Code = "as", Name = "American Samoa", InternationalIdentifier = 1684 });
            countries.Add(new CountryPhoneDto { Code = "ad", Name = "Andorra", InternationalIdentifier = 376 });
            countries.Add(new CountryPhoneDto { Code = "ao", Name = "Angola", InternationalIdentifier = 244 });
            countries.Add(new CountryPhoneDto { Code = "ai", Name = "Anguilla", InternationalIdentifier = 1264 });
            countries.Add(new CountryPhoneDto { Code = "ag", Name = "Antigua and Barbuda", InternationalIdentifier = 1268 });
            countries.Add(new CountryPhoneDto { Code = "ar", Name = "Argentina", InternationalIdentifier = 54 });
            countries.Add(new CountryPhoneDto { Code = "am", Name = "Armenia (Հայաստան)", InternationalIdentifier = 374 });
            countries.Add(new CountryPhoneDto { Code = "aw", Name = "Aruba", InternationalIdentifier = 297 });
            countries.Add(new CountryPhoneDto { Code = "au", Name = "Australia", InternationalIdentifier = 61 });
            countries.Add(new CountryPhoneDto { Code = "at", Name = "Austria (Österreich)", InternationalIdentifier = 43 });
            countries.Add(new CountryPhoneDto { Code = "az", Name = "Azerbaijan (Azərbaycan)", InternationalIdentifier = 994 });
            countries.Add(new CountryPhoneDto { Code = "bs", Name = "Bahamas", InternationalIdentifier = 1242 });
            countries.Add(new CountryPhoneDto { Code = "bh", Name = "Bahrain (‫البحرين‬‎)", InternationalIdentifier = 973 });
            countries.Add(new CountryPhoneDto { Code = "bd", Name = "Bangladesh (বাংলাদেশ)", InternationalIdentifier = 880 });
            countries.Add(new CountryPhoneDto { Code = "bb", Name = "Barbados", InternationalIdentifier = 1246 });
            countries.Add(new CountryPhoneDto { Code = "by", Name = "Belarus (Беларусь)", InternationalIdentifier = 375 });
            countries.Add(new CountryPhoneDto { Code = "be", Name = "Belgium (België)", InternationalIdentifier = 32 });
            countries.Add(new CountryPhoneDto { Code = "bz", Name = "Belize", InternationalIdentifier = 501 });
            countries.Add(new CountryPhoneDto { Code = "bj", Name = "Benin (Bénin)", InternationalIdentifier = 229 });
            countries.Add(new CountryPhoneDto { Code = "bm", Name = "Bermuda", InternationalIdentifier = 1441 });
            countries.Add(new CountryPhoneDto { Code = "bt", Name = "Bhutan (འབྲུག)", InternationalIdentifier = 975 });
            countries.Add(new CountryPhoneDto { Code = "bo", Name = "Bolivia", InternationalIdentifier = 591 });
            countries.Add(new CountryPhoneDto { Code = "ba", Name = "Bosnia and Herzegovina (Босна и Херцеговина)", InternationalIdentifier = 387 });
            countries.Add(new CountryPhoneDto { Code = "bw", Name = "Botswana", InternationalIdentifier = 267 });
            countries.Add(new CountryPhoneDto { Code = "br", Name = "Brazil (Brasil)", InternationalIdentifier = 55 });
            countries.Add(new CountryPhoneDto { Code = "io", Name = "British Indian Ocean Territory", InternationalIdentifier = 246 });
            countries.Add(new CountryPhoneDto { Code = "vg", Name = "British Virgin Islands", InternationalIdentifier = 1284 });
            countries.Add(new CountryPhoneDto { Code = "bn", Name = "Brunei", InternationalIdentifier = 673 });
            countries.Add(new CountryPhoneDto { Code = "bg", Name = "Bulgaria (България)", InternationalIdentifier = 359 });
            countries.Add(new CountryPhoneDto { Code = "bf", Name = "Burkina Faso", InternationalIdentifier = 226 });
            countries.Add(new CountryPhoneDto { Code = "bi", Name = "Burundi (Uburundi)", InternationalIdentifier = 257 });
            countries.Add(new CountryPhoneDto { Code = "kh", Name = "Cambodia (កម្ពុជា)", InternationalIdentifier = 855 });
            countries.Add(new CountryPhoneDto { Code = "cm", Name = "Cameroon (Cameroun)", InternationalIdentifier = 237 });
            // Canada shares identifier 1 with the United States further down, so
            // InternationalIdentifier does not pick out a single country; look entries up by Code
            // instead.
            countries.Add(new CountryPhoneDto { Code = "ca", Name = "Canada", InternationalIdentifier = 1 });
            countries.Add(new CountryPhoneDto { Code = "cv", Name = "Cape Verde (Kabu Verdi)", InternationalIdentifier = 238 });
            countries.Add(new CountryPhoneDto { Code = "bq", Name = "Caribbean Netherlands", InternationalIdentifier = 599 });
            countries.Add(new CountryPhoneDto { Code = "ky", Name = "Cayman Islands", InternationalIdentifier = 1345 });
            countries.Add(new CountryPhoneDto { Code = "cf", Name = "Central African Republic (République centrafricaine)", InternationalIdentifier = 236 });
            countries.Add(new CountryPhoneDto { Code = "td", Name = "Chad (Tchad)", InternationalIdentifier = 235 });
            countries.Add(new CountryPhoneDto { Code = "cl", Name = "Chile", InternationalIdentifier = 56 });
            countries.Add(new CountryPhoneDto { Code = "cn", Name = "China (中国)", InternationalIdentifier = 86 });
            countries.Add(new CountryPhoneDto { Code = "cx", Name = "Christmas Island", InternationalIdentifier = 618 });
            countries.Add(new CountryPhoneDto { Code = "cc", Name = "Cocos (Keeling) Islands", InternationalIdentifier = 614 });
            countries.Add(new CountryPhoneDto { Code = "co", Name = "Colombia", InternationalIdentifier = 57 });
            countries.Add(new CountryPhoneDto { Code = "km", Name = "Comoros (‫جزر القمر‬‎)", InternationalIdentifier = 269 });
            countries.Add(new CountryPhoneDto { Code = "cd", Name = "Congo (DRC) (Jamhuri ya Kidemokrasia ya Kongo)", InternationalIdentifier = 243 });
            countries.Add(new CountryPhoneDto { Code = "cg", Name = "Congo (Republic) (Congo-Brazzaville)", InternationalIdentifier = 242 });
            countries.Add(new CountryPhoneDto { Code = "ck", Name = "Cook Islands", InternationalIdentifier = 682 });
            countries.Add(new CountryPhoneDto { Code = "cr", Name = "Costa Rica", InternationalIdentifier = 506 });
            countries.Add(new CountryPhoneDto { Code = "hr", Name = "Croatia (Hrvatska)", InternationalIdentifier = 385 });
            countries.Add(new CountryPhoneDto { Code = "cu", Name = "Cuba", InternationalIdentifier = 53 });
            // Identifiers are not all the same length: this one has four digits, and some later
            // ones have more, so code that stores or displays them should not assume a fixed
            // number of digits.
            countries.Add(new CountryPhoneDto { Code = "cw", Name = "Curaçao", InternationalIdentifier = 5999 });
            countries.Add(new CountryPhoneDto { Code = "cy", Name = "Cyprus (Κύπρος)", InternationalIdentifier = 357 });
            countries.Add(new CountryPhoneDto { Code = "cz", Name = "Czech Republic (Česká republika)", InternationalIdentifier = 420 });
            countries.Add(new CountryPhoneDto { Code = "dk", Name = "Denmark (Danmark)", InternationalIdentifier = 45 });
            countries.Add(new CountryPhoneDto { Code = "dj", Name = "Djibouti", InternationalIdentifier = 253 });
            countries.Add(new CountryPhoneDto { Code = "dm", Name = "Dominica", InternationalIdentifier = 1767 });
            countries.Add(new CountryPhoneDto { Code = "do", Name = "Dominican Republic (República Dominicana)", InternationalIdentifier = 1809 });
            countries.Add(new CountryPhoneDto { Code = "ec", Name = "Ecuador", InternationalIdentifier = 593 });
            countries.Add(new CountryPhoneDto { Code = "eg", Name = "Egypt (‫مصر‬‎)", InternationalIdentifier = 20 });
            countries.Add(new CountryPhoneDto { Code = "sv", Name = "El Salvador", InternationalIdentifier = 503 });
            countries.Add(new CountryPhoneDto { Code = "gq", Name = "Equatorial Guinea (Guinea Ecuatorial)", InternationalIdentifier = 240 });
            countries.Add(new CountryPhoneDto { Code = "er", Name = "Eritrea", InternationalIdentifier = 291 });
            countries.Add(new CountryPhoneDto { Code = "ee", Name = "Estonia (Eesti)", InternationalIdentifier = 372 });
            countries.Add(new CountryPhoneDto { Code = "sz", Name = "Eswatini", InternationalIdentifier = 268 });
            countries.Add(new CountryPhoneDto { Code = "et", Name = "Ethiopia", InternationalIdentifier = 251 });
            countries.Add(new CountryPhoneDto { Code = "fk", Name = "Falkland Islands (Islas Malvinas)", InternationalIdentifier = 500 });
            countries.Add(new CountryPhoneDto { Code = "fo", Name = "Faroe Islands (Føroyar)", InternationalIdentifier = 298 });
            countries.Add(new CountryPhoneDto { Code = "fj", Name = "Fiji", InternationalIdentifier = 679 });
            countries.Add(new CountryPhoneDto { Code = "fi", Name = "Finland (Suomi)", InternationalIdentifier = 358 });
            countries.Add(new CountryPhoneDto { Code = "gf", Name = "French Guiana (Guyane française)", InternationalIdentifier = 594 });
            countries.Add(new CountryPhoneDto { Code = "pf", Name = "French Polynesia (Polynésie française)", InternationalIdentifier = 689 });
            countries.Add(new CountryPhoneDto { Code = "ga", Name = "Gabon", InternationalIdentifier = 241 });
            countries.Add(new CountryPhoneDto { Code = "gm", Name = "Gambia", InternationalIdentifier = 220 });
            countries.Add(new CountryPhoneDto { Code = "ge", Name = "Georgia (საქართველო)", InternationalIdentifier = 995 });
            countries.Add(new CountryPhoneDto { Code = "de", Name = "Germany (Deutschland)", InternationalIdentifier = 49 });
            countries.Add(new CountryPhoneDto { Code = "gh", Name = "Ghana (Gaana)", InternationalIdentifier = 233 });
            countries.Add(new CountryPhoneDto { Code = "gi", Name = "Gibraltar", InternationalIdentifier = 350 });
            countries.Add(new CountryPhoneDto { Code = "gr", Name = "Greece (Ελλάδα)", InternationalIdentifier = 30 });
            countries.Add(new CountryPhoneDto { Code = "gl", Name = "Greenland (Kalaallit Nunaat)", InternationalIdentifier = 299 });
            countries.Add(new CountryPhoneDto { Code = "gd", Name = "Grenada", InternationalIdentifier = 1473 });
            // Guadeloupe shares identifier 590 with Saint Martin further down, another case where
            // the identifier does not identify one entry.
            countries.Add(new CountryPhoneDto { Code = "gp", Name = "Guadeloupe", InternationalIdentifier = 590 });
            countries.Add(new CountryPhoneDto { Code = "gu", Name = "Guam", InternationalIdentifier = 1671 });
            countries.Add(new CountryPhoneDto { Code = "gt", Name = "Guatemala", InternationalIdentifier = 502 });
            // Some identifiers here have six digits, so the field must hold values well beyond the
            // three-digit range.
            countries.Add(new CountryPhoneDto { Code = "gg", Name = "Guernsey", InternationalIdentifier = 441481 });
            countries.Add(new CountryPhoneDto { Code = "gn", Name = "Guinea (Guinée)", InternationalIdentifier = 224 });
            countries.Add(new CountryPhoneDto { Code = "gw", Name = "Guinea-Bissau (Guiné Bissau)", InternationalIdentifier = 245 });
            countries.Add(new CountryPhoneDto { Code = "gy", Name = "Guyana", InternationalIdentifier = 592 });
            countries.Add(new CountryPhoneDto { Code = "ht", Name = "Haiti", InternationalIdentifier = 509 });
            countries.Add(new CountryPhoneDto { Code = "hn", Name = "Honduras", InternationalIdentifier = 504 });
            countries.Add(new CountryPhoneDto { Code = "hk", Name = "Hong Kong (香港)", InternationalIdentifier = 852 });
            countries.Add(new CountryPhoneDto { Code = "hu", Name = "Hungary (Magyarország)", InternationalIdentifier = 36 });
            countries.Add(new CountryPhoneDto { Code = "is", Name = "Iceland (Ísland)", InternationalIdentifier = 354 });
            countries.Add(new CountryPhoneDto { Code = "in", Name = "India (भारत)", InternationalIdentifier = 91 });
            countries.Add(new CountryPhoneDto { Code = "id", Name = "Indonesia", InternationalIdentifier = 62 });
            countries.Add(new CountryPhoneDto { Code = "ir", Name = "Iran (‫ایران‬‎)", InternationalIdentifier = 98 });
            countries.Add(new CountryPhoneDto { Code = "iq", Name = "Iraq (‫العراق‬‎)", InternationalIdentifier = 964 });
            countries.Add(new CountryPhoneDto { Code = "ie", Name = "Ireland", InternationalIdentifier = 353 });
            countries.Add(new CountryPhoneDto { Code = "im", Name = "Isle of Man", InternationalIdentifier = 441624 });
            countries.Add(new CountryPhoneDto { Code = "il", Name = "Israel (‫ישראל‬‎)", InternationalIdentifier = 972 });
            countries.Add(new CountryPhoneDto { Code = "it", Name = "Italy (Italia)", InternationalIdentifier = 39 });
            countries.Add(new CountryPhoneDto { Code = "jm", Name = "Jamaica", InternationalIdentifier = 1876 });
            countries.Add(new CountryPhoneDto { Code = "jp", Name = "Japan (日本)", InternationalIdentifier = 81 });
            countries.Add(new CountryPhoneDto { Code = "je", Name = "Jersey", InternationalIdentifier = 441534 });
            countries.Add(new CountryPhoneDto { Code = "jo", Name = "Jordan (‫الأردن‬‎)", InternationalIdentifier = 962 });
            countries.Add(new CountryPhoneDto { Code = "kz", Name = "Kazakhstan (Казахстан)", InternationalIdentifier = 77 });
            countries.Add(new CountryPhoneDto { Code = "ke", Name = "Kenya", InternationalIdentifier = 254 });
            countries.Add(new CountryPhoneDto { Code = "ki", Name = "Kiribati", InternationalIdentifier = 686 });
            countries.Add(new CountryPhoneDto { Code = "xk", Name = "Kosovo", InternationalIdentifier = 383 });
            countries.Add(new CountryPhoneDto { Code = "kw", Name = "Kuwait (‫الكويت‬‎)", InternationalIdentifier = 965 });
            countries.Add(new CountryPhoneDto { Code = "kg", Name = "Kyrgyzstan (Кыргызстан)", InternationalIdentifier = 996 });
            countries.Add(new CountryPhoneDto { Code = "la", Name = "Laos (ລາວ)", InternationalIdentifier = 856 });
            countries.Add(new CountryPhoneDto { Code = "lv", Name = "Latvia (Latvija)", InternationalIdentifier = 371 });
            countries.Add(new CountryPhoneDto { Code = "lb", Name = "Lebanon (‫لبنان‬‎)", InternationalIdentifier = 961 });
            countries.Add(new CountryPhoneDto { Code = "ls", Name = "Lesotho", InternationalIdentifier = 266 });
            countries.Add(new CountryPhoneDto { Code = "lr", Name = "Liberia", InternationalIdentifier = 231 });
            countries.Add(new CountryPhoneDto { Code = "ly", Name = "Libya (‫ليبيا‬‎)", InternationalIdentifier = 218 });
            countries.Add(new CountryPhoneDto { Code = "li", Name = "Liechtenstein", InternationalIdentifier = 423 });
            countries.Add(new CountryPhoneDto { Code = "lt", Name = "Lithuania (Lietuva)", InternationalIdentifier = 370 });
            countries.Add(new CountryPhoneDto { Code = "lu", Name = "Luxembourg", InternationalIdentifier = 352 });
            countries.Add(new CountryPhoneDto { Code = "mo", Name = "Macau (澳門)", InternationalIdentifier = 853 });
            // Names are plain display text carried as given; nothing in this class reads them.
            countries.Add(new CountryPhoneDto { Code = "mk", Name = "Macedonia (FYROM) (Македонија)", InternationalIdentifier = 389 });
            countries.Add(new CountryPhoneDto { Code = "mg", Name = "Madagascar (Madagasikara)", InternationalIdentifier = 261 });
            countries.Add(new CountryPhoneDto { Code = "mw", Name = "Malawi", InternationalIdentifier = 265 });
            countries.Add(new CountryPhoneDto { Code = "my", Name = "Malaysia", InternationalIdentifier = 60 });
            countries.Add(new CountryPhoneDto { Code = "mv", Name = "Maldives", InternationalIdentifier = 960 });
            countries.Add(new CountryPhoneDto { Code = "ml", Name = "Mali", InternationalIdentifier = 223 });
            countries.Add(new CountryPhoneDto { Code = "mt", Name = "Malta", InternationalIdentifier = 356 });
            countries.Add(new CountryPhoneDto { Code = "mh", Name = "Marshall Islands", InternationalIdentifier = 692 });
            countries.Add(new CountryPhoneDto { Code = "mq", Name = "Martinique", InternationalIdentifier = 596 });
            countries.Add(new CountryPhoneDto { Code = "mr", Name = "Mauritania (‫موريتانيا‬‎)", InternationalIdentifier = 222 });
            countries.Add(new CountryPhoneDto { Code = "mu", Name = "Mauritius (Moris)", InternationalIdentifier = 230 });
            countries.Add(new CountryPhoneDto { Code = "yt", Name = "Mayotte", InternationalIdentifier = 2626 });
            countries.Add(new CountryPhoneDto { Code = "mx", Name = "Mexico (México)", InternationalIdentifier = 52 });
            countries.Add(new CountryPhoneDto { Code = "fm", Name = "Micronesia", InternationalIdentifier = 691 });
            countries.Add(new CountryPhoneDto { Code = "md", Name = "Moldova (Republica Moldova)", InternationalIdentifier = 373 });
            countries.Add(new CountryPhoneDto { Code = "mc", Name = "Monaco", InternationalIdentifier = 377 });
            countries.Add(new CountryPhoneDto { Code = "mn", Name = "Mongolia (Монгол)", InternationalIdentifier = 976 });
            countries.Add(new CountryPhoneDto { Code = "me", Name = "Montenegro (Crna Gora)", InternationalIdentifier = 382 });
            countries.Add(new CountryPhoneDto { Code = "ms", Name = "Montserrat", InternationalIdentifier = 1664 });
            countries.Add(new CountryPhoneDto { Code = "mz", Name = "Mozambique (Moçambique)", InternationalIdentifier = 258 });
            countries.Add(new CountryPhoneDto { Code = "mm", Name = "Myanmar (Burma) (မြန်မာ)", InternationalIdentifier = 95 });
            countries.Add(new CountryPhoneDto { Code = "na", Name = "Namibia (Namibië)", InternationalIdentifier = 264 });
            countries.Add(new CountryPhoneDto { Code = "nr", Name = "Nauru", InternationalIdentifier = 674 });
            countries.Add(new CountryPhoneDto { Code = "np", Name = "Nepal (नेपाल)", InternationalIdentifier = 977 });
            countries.Add(new CountryPhoneDto { Code = "nl", Name = "Netherlands (Nederland)", InternationalIdentifier = 31 });
            countries.Add(new CountryPhoneDto { Code = "nc", Name = "New Caledonia (Nouvelle-Calédonie)", InternationalIdentifier = 687 });
            countries.Add(new CountryPhoneDto { Code = "nz", Name = "New Zealand", InternationalIdentifier = 64 });
            countries.Add(new CountryPhoneDto { Code = "ni", Name = "Nicaragua", InternationalIdentifier = 505 });
            countries.Add(new CountryPhoneDto { Code = "ne", Name = "Niger (Nijar)", InternationalIdentifier = 227 });
            countries.Add(new CountryPhoneDto { Code = "ng", Name = "Nigeria", InternationalIdentifier = 234 });
            countries.Add(new CountryPhoneDto { Code = "nu", Name = "Niue", InternationalIdentifier = 683 });
            countries.Add(new CountryPhoneDto { Code = "nf", Name = "Norfolk Island", InternationalIdentifier = 672 });
            countries.Add(new CountryPhoneDto { Code = "kp", Name = "North Korea (조선 민주주의 인민 공화국)", InternationalIdentifier = 850 });
            countries.Add(new CountryPhoneDto { Code = "mp", Name = "Northern Mariana Islands", InternationalIdentifier = 1670 });
            countries.Add(new CountryPhoneDto { Code = "no", Name = "Norway (Norge)", InternationalIdentifier = 47 });
            countries.Add(new CountryPhoneDto { Code = "om", Name = "Oman (‫عُمان‬‎)", InternationalIdentifier = 968 });
            countries.Add(new CountryPhoneDto { Code = "pk", Name = "Pakistan (‫پاکستان‬‎)", InternationalIdentifier = 92 });
            countries.Add(new CountryPhoneDto { Code = "pw", Name = "Palau", InternationalIdentifier = 680 });
            countries.Add(new CountryPhoneDto { Code = "ps", Name = "Palestine (‫فلسطين‬‎)", InternationalIdentifier = 970 });
            countries.Add(new CountryPhoneDto { Code = "pa", Name = "Panama (Panamá)", InternationalIdentifier = 507 });
            countries.Add(new CountryPhoneDto { Code = "pg", Name = "Papua New Guinea", InternationalIdentifier = 675 });
            countries.Add(new CountryPhoneDto { Code = "py", Name = "Paraguay", InternationalIdentifier = 595 });
            countries.Add(new CountryPhoneDto { Code = "pe", Name = "Peru (Perú)", InternationalIdentifier = 51 });
            countries.Add(new CountryPhoneDto { Code = "ph", Name = "Philippines", InternationalIdentifier = 63 });
            countries.Add(new CountryPhoneDto { Code = "pl", Name = "Poland (Polska)", InternationalIdentifier = 48 });
            countries.Add(new CountryPhoneDto { Code = "pt", Name = "Portugal", InternationalIdentifier = 351 });
            countries.Add(new CountryPhoneDto { Code = "pr", Name = "Puerto Rico", InternationalIdentifier = 1939 });
            countries.Add(new CountryPhoneDto { Code = "qa", Name = "Qatar (‫قطر‬‎)", InternationalIdentifier = 974 });
            countries.Add(new CountryPhoneDto { Code = "re", Name = "Réunion (La Réunion)", InternationalIdentifier = 262 });
            countries.Add(new CountryPhoneDto { Code = "ro", Name = "Romania (România)", InternationalIdentifier = 40 });
            countries.Add(new CountryPhoneDto { Code = "ru", Name = "Russia (Россия)", InternationalIdentifier = 7 });
            countries.Add(new CountryPhoneDto { Code = "rw", Name = "Rwanda", InternationalIdentifier = 250 });
            countries.Add(new CountryPhoneDto { Code = "bl", Name = "Saint Barthélemy", InternationalIdentifier = 5906 });
            countries.Add(new CountryPhoneDto { Code = "sh", Name = "Saint Helena", InternationalIdentifier = 290 });
            countries.Add(new CountryPhoneDto { Code = "kn", Name = "Saint Kitts and Nevis", InternationalIdentifier = 1869 });
            countries.Add(new CountryPhoneDto { Code = "lc", Name = "Saint Lucia", InternationalIdentifier = 1758 });
            // Same identifier as Guadeloupe above.
            countries.Add(new CountryPhoneDto { Code = "mf", Name = "Saint Martin (Saint-Martin (partie française))", InternationalIdentifier = 590 });
            countries.Add(new CountryPhoneDto { Code = "pm", Name = "Saint Pierre and Miquelon (Saint-Pierre-et-Miquelon)", InternationalIdentifier = 508 });
            countries.Add(new CountryPhoneDto { Code = "vc", Name = "Saint Vincent and the Grenadines", InternationalIdentifier = 1784 });
            countries.Add(new CountryPhoneDto { Code = "ws", Name = "Samoa", InternationalIdentifier = 685 });
            countries.Add(new CountryPhoneDto { Code = "sm", Name = "San Marino", InternationalIdentifier = 378 });
            countries.Add(new CountryPhoneDto { Code = "st", Name = "São Tomé and Príncipe (São Tomé e Príncipe)", InternationalIdentifier = 239 });
            countries.Add(new CountryPhoneDto { Code = "sa", Name = "Saudi Arabia (‫المملكة العربية السعودية‬‎)", InternationalIdentifier = 966 });
            countries.Add(new CountryPhoneDto { Code = "sn", Name = "Senegal (Sénégal)", InternationalIdentifier = 221 });
            countries.Add(new CountryPhoneDto { Code = "rs", Name = "Serbia (Србија)", InternationalIdentifier = 381 });
            countries.Add(new CountryPhoneDto { Code = "sc", Name = "Seychelles", InternationalIdentifier = 248 });
            countries.Add(new CountryPhoneDto { Code = "sl", Name = "Sierra Leone", InternationalIdentifier = 232 });
            countries.Add(new CountryPhoneDto { Code = "sg", Name = "Singapore", InternationalIdentifier = 65 });
            countries.Add(new CountryPhoneDto { Code = "sx", Name = "Sint Maarten", InternationalIdentifier = 1721 });
            countries.Add(new CountryPhoneDto { Code = "sk", Name = "Slovakia (Slovensko)", InternationalIdentifier = 421 });
            countries.Add(new CountryPhoneDto { Code = "si", Name = "Slovenia (Slovenija)", InternationalIdentifier = 386 });
            countries.Add(new CountryPhoneDto { Code = "sb", Name = "Solomon Islands", InternationalIdentifier = 677 });
            countries.Add(new CountryPhoneDto { Code = "so", Name = "Somalia (Soomaaliya)", InternationalIdentifier = 252 });
            countries.Add(new CountryPhoneDto { Code = "za", Name = "South Africa", InternationalIdentifier = 27 });
            countries.Add(new CountryPhoneDto { Code = "kr", Name = "South Korea (대한민국)", InternationalIdentifier = 82 });
            countries.Add(new CountryPhoneDto { Code = "ss", Name = "South Sudan (‫جنوب السودان‬‎)", InternationalIdentifier = 211 });
            countries.Add(new CountryPhoneDto { Code = "lk", Name = "Sri Lanka (ශ්‍රී ලංකාව)", InternationalIdentifier = 94 });
            countries.Add(new CountryPhoneDto { Code = "sd", Name = "Sudan (‫السودان‬‎)", InternationalIdentifier = 249 });
            countries.Add(new CountryPhoneDto { Code = "sr", Name = "Suriname", InternationalIdentifier = 597 });
            countries.Add(new CountryPhoneDto { Code = "sj", Name = "Svalbard and Jan Mayen", InternationalIdentifier = 477 });
            countries.Add(new CountryPhoneDto { Code = "se", Name = "Sweden (Sverige)", InternationalIdentifier = 46 });
            countries.Add(new CountryPhoneDto { Code = "sy", Name = "Syria (‫سوريا‬‎)", InternationalIdentifier = 963 });
            countries.Add(new CountryPhoneDto { Code = "tw", Name = "Taiwan (台灣)", InternationalIdentifier = 886 });
            countries.Add(new CountryPhoneDto { Code = "tj", Name = "Tajikistan", InternationalIdentifier = 992 });
            countries.Add(new CountryPhoneDto { Code = "tz", Name = "Tanzania", InternationalIdentifier = 255 });
            countries.Add(new CountryPhoneDto { Code = "th", Name = "Thailand (ไทย)", InternationalIdentifier = 66 });
            countries.Add(new CountryPhoneDto { Code = "tl", Name = "Timor-Leste", InternationalIdentifier = 670 });
            countries.Add(new CountryPhoneDto { Code = "tg", Name = "Togo", InternationalIdentifier = 228 });
            countries.Add(new CountryPhoneDto { Code = "tk", Name = "Tokelau", InternationalIdentifier = 690 });
            countries.Add(new CountryPhoneDto { Code = "to", Name = "Tonga", InternationalIdentifier = 676 });
            countries.Add(new CountryPhoneDto { Code = "tt", Name = "Trinidad and Tobago", InternationalIdentifier = 1868 });
            countries.Add(new CountryPhoneDto { Code = "tn", Name = "Tunisia (‫تونس‬‎)", InternationalIdentifier = 216 });
            countries.Add(new CountryPhoneDto { Code = "tr", Name = "Turkey (Türkiye)", InternationalIdentifier = 90 });
            countries.Add(new CountryPhoneDto { Code = "tm", Name = "Turkmenistan", InternationalIdentifier = 993 });
            countries.Add(new CountryPhoneDto { Code = "tc", Name = "Turks and Caicos Islands", InternationalIdentifier = 1649 });
            countries.Add(new CountryPhoneDto { Code = "tv", Name = "Tuvalu", InternationalIdentifier = 688 });
            countries.Add(new CountryPhoneDto { Code = "vi", Name = "U.S. Virgin Islands", InternationalIdentifier = 1340 });
            countries.Add(new CountryPhoneDto { Code = "ug", Name = "Uganda", InternationalIdentifier = 256 });
            countries.Add(new CountryPhoneDto { Code = "ua", Name = "Ukraine (Україна)", InternationalIdentifier = 380 });
            countries.Add(new CountryPhoneDto { Code = "ae", Name = "United Arab Emirates (‫الإمارات العربية المتحدة‬‎)", InternationalIdentifier = 971 });
            countries.Add(new CountryPhoneDto { Code = "gb", Name = "United Kingdom", InternationalIdentifier = 44 });
            // The second entry with identifier 1, alongside Canada.
            countries.Add(new CountryPhoneDto { Code = "us", Name = "United States", InternationalIdentifier = 1 });
            countries.Add(new CountryPhoneDto { Code = "uy", Name = "Uruguay", InternationalIdentifier = 598 });
            countries.Add(new CountryPhoneDto { Code = "uz", Name = "Uzbekistan (Oʻzbekiston)", InternationalIdentifier = 998 });
            countries.Add(new CountryPhoneDto { Code = "vu", Name = "Vanuatu", InternationalIdentifier = 678 });
            countries.Add(new CountryPhoneDto { Code = "ve", Name = "Venezuela", InternationalIdentifier = 58 });
            countries.Add(new CountryPhoneDto { Code = "vn", Name = "Vietnam (Việt Nam)", InternationalIdentifier = 84 });
            countries.Add(new CountryPhoneDto { Code = "wf", Name = "Wallis and Futuna (Wallis-et-Futuna)", InternationalIdentifier = 681 });
            countries.Add(new CountryPhoneDto { Code = "ye", Name = "Yemen (‫اليمن‬‎)", InternationalIdentifier = 967 });
            countries.Add(new CountryPhoneDto { Code = "zm", Name = "Zambia", InternationalIdentifier = 260 });
            countries.Add(new CountryPhoneDto { Code = "zw", Name = "Zimbabwe", InternationalIdentifier = 263 });
            // Placed after Zimbabwe, outside the alphabetical run, and carries a five-digit
            // identifier.
            countries.Add(new CountryPhoneDto { Code = "ax", Name = "Åland Islands", InternationalIdentifier = 35818 });

            // The caller receives its own set, filled fresh on this call.
            return countries;
        }


    }
}
