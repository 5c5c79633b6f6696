/*
 * Keeps a fixed in-memory table of countries and answers lookups by two-letter code. Each entry
 * has a display name, a two-letter code, a three-letter code and an integer numeric code. The
 * table is built by BuildCollection the first time the Collection property is read. It is then
 * kept in the static _collection field, so every later lookup reuses the same entries instead of
 * building new ones. FromAlpha2 is the only public entry point: it scans the shared table in
 * insertion order and returns the first entry whose two-letter code matches exactly, or null.
 */
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// Static, so there is one table per process, shared by all callers; nothing here creates
/// instances, and the country objects it hands out are the shared entries themselves.
/// </summary>
public static class ISO3166
{
    /// <summary>
    /// Backing store for the lazily built table. It is null until Collection is first read and
    /// stays null if nothing ever reads it, so a program that never looks up a country never pays
    /// for building the 249 entries.
    /// </summary>
    private static Collection<ISO3166Country> _collection;

    #region Propetires
    /// <summary>
    /// Lazy accessor that all lookups go through instead of touching _collection directly. Reading
    /// it builds the table on demand; the private setter lets code inside this class replace the
    /// table or clear it, and a cleared table is rebuilt on the next read.
    /// </summary>
    private static Collection<ISO3166Country> Collection{
        get{
            // The null check is what makes the build happen only once: after the first read the
            // field holds the built collection and later reads return it directly. If the field is
            // set back to null, the next read calls BuildCollection again and gets a fresh
            // collection of new country objects.
            if(_collection == null) _collection = BuildCollection();
            return _collection;
        }
        // Assigning null here does not empty the lookup permanently; it only forces the getter to
        // rebuild the full table on its next read. Assigning any other collection makes FromAlpha2
        // search that collection instead.
        set{ _collection = value;}
    }
    #endregion


    #region Methods

    /// <summary>
    /// Returns the country whose Alpha2 equals the argument, or null when none does. The string ==
    /// operator compares ordinally and is case-sensitive, so "GB" returns the United Kingdom entry
    /// but "gb" or " GB" return null; callers must pass upper-case codes with no padding. A null
    /// argument also returns null, because no entry in the built table has a null Alpha2. The first
    /// call triggers the table build through Collection.
    /// </summary>
    public static ISO3166Country FromAlpha2(string alpha2){
        // FirstOrDefault walks the collection in insertion order and stops at the first match, so
        // cost grows with the entry's position: "AF", the first entry, takes one comparison, "ZW",
        // the last, takes 249, and an unknown code compares against all 249 before returning the
        // default null.
        return Collection.FirstOrDefault(p => p.Alpha2 == alpha2);
    }

    #endregion

    #region Private

    /// <summary>
    /// Creates a new collection and fills it with one ISO3166Country per row, in the order listed.
    /// Entries follow their display names roughly alphabetically, not their codes. Because
    /// FromAlpha2 scans linearly and compares codes, it needs no particular order; order only
    /// decides which entry is found first and how many comparisons a lookup takes. Each call builds
    /// new objects, so entries from two builds are distinct instances even when their values match.
    /// </summary>
    private static Collection<ISO3166Country> BuildCollection(){
        // The result is a Collection, so callers of the private Collection property could add or
        // remove entries; FromAlpha2 sees any such change because it searches this same instance.
        Collection<ISO3166Country> result = new Collection<ISO3166Country>();
        // Named arguments keep each row readable and make the column order irrelevant to the
        // constructor call. numericCode is an int, so leading zeros are not kept: this row stores
        // 4, and a caller that needs a three-digit form must pad it, for example 4.ToString("D3")
        // gives "004".
        result.Add(new ISO3166Country( name: "Afghanistan", 								alpha2: "AF", 	alpha3: "AFG", 	numericCode: 4 ));
        // Display names may hold non-ASCII letters such as "Å"; lookup never reads Name, so these
        // characters have no effect on FromAlpha2.
        result.Add(new ISO3166Country( name: "Åland Islands", 								alpha2: "AX", 	alpha3: "ALA", 	numericCode: 248 ));
        result.Add(new ISO3166Country( name: "Albania", 									alpha2: "AL", 	alpha3: "ALB", 	numericCode: 8 ));
        result.Add(new ISO3166Country( name: "Algeria", 									alpha2: "DZ", 	alpha3: "DZA", 	numericCode: 12 ));
        result.Add(new ISO3166Country( name: "American Samoa", 							alpha2: "AS", 	alpha3: "ASM", 	numericCode: 16 ));
        result.Add(new ISO3166Country( name: "Andorra", 									alpha2: "AD", 	alpha3: "AND", 	numericCode: 20 ));
        result.Add(new ISO3166Country( name: "Angola", 									alpha2: "AO", 	alpha3: "AGO", 	numericCode: 24 ));
        result.Add(new ISO3166Country( name: "Anguilla", 									alpha2: "AI", 	alpha3: "AIA", 	numericCode: 660 ));
        // Entries with small numeric codes, such as 10 here and 4 above, are stored as plain ints,
        // so any caller that sorts or formats by numericCode sees them as one- or two-digit values
        // unless it pads them.
        result.Add(new ISO3166Country( name: "Antarctica", 								alpha2: "AQ", 	alpha3: "ATA", 	numericCode: 10 ));
        result.Add(new ISO3166Country( name: "Antigua", 									alpha2: "AG", 	alpha3: "ATG", 	numericCode: 28 ));
        result.Add(new ISO3166Country( name: "Argentina", 									alpha2: "AR", 	alpha3: "ARG", 	numericCode: 32 ));
        result.Add(new ISO3166Country( name: "Armenia", 									alpha2: "AM", 	alpha3: "ARM", 	numericCode: 51 ));
        result.Add(new ISO3166Country( name: "Aruba", 										alpha2: "AW", 	alpha3: "ABW", 	numericCode: 533 ));
        result.Add(new ISO3166Country( name: "Australia", 									alpha2: "AU", 	alpha3: "AUS", 	numericCode: 36 ));
        result.Add(new ISO3166Country( name: "Austria", 									alpha2: "AT", 	alpha3: "AUT", 	numericCode: 40 ));
        result.Add(new ISO3166Country( name: "Azerbaijan", 								alpha2: "AZ", 	alpha3: "AZE", 	numericCode: 31 ));
        result.Add(new ISO3166Country( name: "Bahamas", 									alpha2: "BS", 	alpha3: "BHS", 	numericCode: 44 ));
        result.Add(new ISO3166Country( name: "Bahrain", 									alpha2: "BH", 	alpha3: "BHR", 	numericCode: 48 ));
        result.Add(new ISO3166Country( name: "Bangladesh", 								alpha2: "BD", 	alpha3: "BGD", 	numericCode: 50 ));
        result.Add(new ISO3166Country( name: "Barbados", 									alpha2: "BB", 	alpha3: "BRB", 	numericCode: 52 ));
        result.Add(new ISO3166Country( name: "Belarus", 									alpha2: "BY", 	alpha3: "BLR", 	numericCode: 112 ));
        result.Add(new ISO3166Country( name: "Belgium", 									alpha2: "BE", 	alpha3: "BEL", 	numericCode: 56 ));
        result.Add(new ISO3166Country( name: "Belize", 									alpha2: "BZ", 	alpha3: "BLZ", 	numericCode: 84 ));
        result.Add(new ISO3166Country( name: "Benin", 										alpha2: "BJ", 	alpha3: "BEN", 	numericCode: 204 ));
        result.Add(new ISO3166Country( name: "Bermuda", 									alpha2: "BM", 	alpha3: "BMU", 	numericCode: 60 ));
        result.Add(new ISO3166Country( name: "Bhutan", 									alpha2: "BT", 	alpha3: "BTN", 	numericCode: 64 ));
        result.Add(new ISO3166Country( name: "Bolivia", 									alpha2: "BO", 	alpha3: "BOL", 	numericCode: 68 ));
        result.Add(new ISO3166Country( name: "Bonaire", 									alpha2: "BQ", 	alpha3: "BES", 	numericCode: 535 ));
        result.Add(new ISO3166Country( name: "Bosnia and Herzegovina", 					alpha2: "BA", 	alpha3: "BIH", 	numericCode: 70 ));
        result.Add(new ISO3166Country( name: "Botswana", 									alpha2: "BW", 	alpha3: "BWA", 	numericCode: 72 ));
        result.Add(new ISO3166Country( name: "Bouvet Island", 								alpha2: "BV", 	alpha3: "BVT", 	numericCode: 74 ));
        result.Add(new ISO3166Country( name: "Brazil", 									alpha2: "BR", 	alpha3: "BRA", 	numericCode: 76 ));
        // This row sits among names starting with B, but its two-letter code is "IO". Position
        // follows the name, so searching by code cannot assume the codes are sorted.
        result.Add(new ISO3166Country( name: "British Indian Ocean Territory", 			alpha2: "IO", 	alpha3: "IOT", 	numericCode: 86 ));
        result.Add(new ISO3166Country( name: "Brunei Darussalam", 							alpha2: "BN", 	alpha3: "BRN", 	numericCode: 96 ));
        result.Add(new ISO3166Country( name: "Bulgaria", 									alpha2: "BG", 	alpha3: "BGR", 	numericCode: 100 ));
        result.Add(new ISO3166Country( name: "Burkina Faso", 								alpha2: "BF", 	alpha3: "BFA", 	numericCode: 854 ));
        result.Add(new ISO3166Country( name: "Burundi", 									alpha2: "BI", 	alpha3: "BDI", 	numericCode: 108 ));
        result.Add(new ISO3166Country( name: "Cabo Verde", 								alpha2: "CV", 	alpha3: "CPV", 	numericCode: 132 ));
        result.Add(new ISO3166Country( name: "Cambodia", 									alpha2: "KH", 	alpha3: "KHM", 	numericCode: 116 ));
        result.Add(new ISO3166Country( name: "Cameroon", 									alpha2: "CM", 	alpha3: "CMR", 	numericCode: 120 ));
        result.Add(new ISO3166Country( name: "Canada", 									alpha2: "CA", 	alpha3: "CAN", 	numericCode: 124 ));
        result.Add(new ISO3166Country( name: "Cayman Islands", 							alpha2: "KY", 	alpha3: "CYM", 	numericCode: 136 ));
        result.Add(new ISO3166Country( name: "Central African Republic", 					alpha2: "CF", 	alpha3: "CAF", 	numericCode: 140 ));
        result.Add(new ISO3166Country( name: "Chad", 										alpha2: "TD", 	alpha3: "TCD", 	numericCode: 148 ));
        result.Add(new ISO3166Country( name: "Chile", 										alpha2: "CL", 	alpha3: "CHL", 	numericCode: 152 ));
        result.Add(new ISO3166Country( name: "China", 										alpha2: "CN", 	alpha3: "CHN", 	numericCode: 156 ));
        result.Add(new ISO3166Country( name: "Christmas Island", 							alpha2: "CX", 	alpha3: "CXR", 	numericCode: 162 ));
        result.Add(new ISO3166Country( name: "Cocos (Keeling) Islands", 					alpha2: "CC", 	alpha3: "CCK", 	numericCode: 166 ));
        result.Add(new ISO3166Country( name: "Colombia", 									alpha2: "CO", 	alpha3: "COL", 	numericCode: 170 ));
        result.Add(new ISO3166Country( name: "Comoros", 									alpha2: "KM", 	alpha3: "COM", 	numericCode: 174 ));
        // This row and the next share the display name "Congo" and differ only in their codes
        // ("CG", "COG", 178 versus "CD", "COD", 180). FromAlpha2 reaches each one through its own
        // code, but any caller that matched on Name would always get this first row.
        result.Add(new ISO3166Country( name: "Congo", 										alpha2: "CG", 	alpha3: "COG", 	numericCode: 178 ));
        // Second "Congo" entry, reachable by "CD" only; a name-based search over this table would
        // never return it because the previous row matches first.
        result.Add(new ISO3166Country( name: "Congo", 										alpha2: "CD", 	alpha3: "COD", 	numericCode: 180 ));
        result.Add(new ISO3166Country( name: "Cook Islands", 								alpha2: "CK", 	alpha3: "COK", 	numericCode: 184 ));
        result.Add(new ISO3166Country( name: "Costa Rica", 								alpha2: "CR", 	alpha3: "CRI", 	numericCode: 188 ));
        result.Add(new ISO3166Country( name: "Côte d'Ivoire", 								alpha2: "CI", 	alpha3: "CIV", 	numericCode: 384 ));
        result.Add(new ISO3166Country( name: "Croatia", 									alpha2: "HR", 	alpha3: "HRV", 	numericCode: 191 ));
        result.Add(new ISO3166Country( name: "Cuba", 										alpha2: "CU", 	alpha3: "CUB", 	numericCode: 192 ));
        result.Add(new ISO3166Country( name: "Curaçao", 									alpha2: "CW", 	alpha3: "CUW", 	numericCode: 531 ));
        result.Add(new ISO3166Country( name: "Cyprus", 									alpha2: "CY", 	alpha3: "CYP", 	numericCode: 196 ));
        result.Add(new ISO3166Country( name: "Czech Republic", 							alpha2: "CZ", 	alpha3: "CZE", 	numericCode: 203 ));
        result.Add(new ISO3166Country( name: "Denmark", 									alpha2: "DK", 	alpha3: "DNK", 	numericCode: 208 ));
        result.Add(new ISO3166Country( name: "Djibouti", 									alpha2: "DJ", 	alpha3: "DJI", 	numericCode: 262 ));
        result.Add(new ISO3166Country( name: "Dominica", 									alpha2: "DM", 	alpha3: "DMA", 	numericCode: 212 ));
        result.Add(new ISO3166Country( name: "Dominican Republic", 						alpha2: "DO", 	alpha3: "DOM", 	numericCode: 214 ));
        result.Add(new ISO3166Country( name: "Ecuador", 									alpha2: "EC", 	alpha3: "ECU", 	numericCode: 218 ));
        result.Add(new ISO3166Country( name: "Egypt", 										alpha2: "EG", 	alpha3: "EGY", 	numericCode: 818 ));
        result.Add(new ISO3166Country( name: "El Salvador", 								alpha2: "SV", 	alpha3: "SLV", 	numericCode: 222 ));
        result.Add(new ISO3166Country( name: "Equatorial Guinea", 							alpha2: "GQ", 	alpha3: "GNQ", 	numericCode: 226 ));
        result.Add(new ISO3166Country( name: "Eritrea", 									alpha2: "ER", 	alpha3: "ERI", 	numericCode: 232 ));
        result.Add(new ISO3166Country( name: "Estonia", 									alpha2: "EE", 	alpha3: "EST", 	numericCode: 233 ));
        result.Add(new ISO3166Country( name: "Ethiopia", 									alpha2: "ET", 	alpha3: "ETH", 	numericCode: 231 ));
        result.Add(new ISO3166Country( name: "Falkland Islands (Malvinas)", 				alpha2: "FK", 	alpha3: "FLK", 	numericCode: 238 ));
        result.Add(new ISO3166Country( name: "Faroe Islands", 								alpha2: "FO", 	alpha3: "FRO", 	numericCode: 234 ));
        result.Add(new ISO3166Country( name: "Fiji", 										alpha2: "FJ", 	alpha3: "FJI", 	numericCode: 242 ));
        result.Add(new ISO3166Country( name: "Finland", 									alpha2: "FI", 	alpha3: "FIN", 	numericCode: 246 ));
        result.Add(new ISO3166Country( name: "France", 									alpha2: "FR", 	alpha3: "FRA", 	numericCode: 250 ));
        result.Add(new ISO3166Country( name: "French Guiana", 								alpha2: "GF", 	alpha3: "GUF", 	numericCode: 254 ));
        result.Add(new ISO3166Country( name: "French Polynesia", 							alpha2: "PF", 	alpha3: "PYF", 	numericCode: 258 ));
        result.Add(new ISO3166Country( name: "French Southern Territories", 				alpha2: "TF", 	alpha3: "ATF", 	numericCode: 260 ));
        result.Add(new ISO3166Country( name: "Gabon", 										alpha2: "GA", 	alpha3: "GAB", 	numericCode: 266 ));
        result.Add(new ISO3166Country( name: "Gambia", 									alpha2: "GM", 	alpha3: "GMB", 	numericCode: 270 ));
        result.Add(new ISO3166Country( name: "Georgia", 									alpha2: "GE", 	alpha3: "GEO", 	numericCode: 268 ));
        // The two-letter code here does not start with the first letter of the name ("DE" for
        // Germany), so codes cannot be derived from names and must come from this table.
        result.Add(new ISO3166Country( name: "Germany", 									alpha2: "DE", 	alpha3: "DEU", 	numericCode: 276 ));
        result.Add(new ISO3166Country( name: "Ghana", 										alpha2: "GH", 	alpha3: "GHA", 	numericCode: 288 ));
        result.Add(new ISO3166Country( name: "Gibraltar", 									alpha2: "GI", 	alpha3: "GIB", 	numericCode: 292 ));
        result.Add(new ISO3166Country( name: "Greece", 									alpha2: "GR", 	alpha3: "GRC", 	numericCode: 300 ));
        result.Add(new ISO3166Country( name: "Greenland", 									alpha2: "GL", 	alpha3: "GRL", 	numericCode: 304 ));
        result.Add(new ISO3166Country( name: "Grenada", 									alpha2: "GD", 	alpha3: "GRD", 	numericCode: 308 ));
        result.Add(new ISO3166Country( name: "Guadeloupe", 								alpha2: "GP", 	alpha3: "GLP", 	numericCode: 312 ));
        result.Add(new ISO3166Country( name: "Guam", 										alpha2: "GU", 	alpha3: "GUM", 	numericCode: 316 ));
        result.Add(new ISO3166Country( name: "Guatemala", 									alpha2: "GT", 	alpha3: "GTM", 	numericCode: 320 ));
        // Numeric codes are not in the same order as names: this row's 831 sits between 320 and
        // 324, so the table cannot be searched by numeric code with a binary search.
        result.Add(new ISO3166Country( name: "Guernsey", 									alpha2: "GG", 	alpha3: "GGY", 	numericCode: 831 ));
        result.Add(new ISO3166Country( name: "Guinea", 										alpha2: "GN", 	alpha3: "GIN", 	numericCode: 324 ));
        result.Add(new ISO3166Country( name: "Guinea-Bissau", 								alpha2: "GW", 	alpha3: "GNB", 	numericCode: 624 ));
        result.Add(new ISO3166Country( name: "Guyana", 										alpha2: "GY", 	alpha3: "GUY", 	numericCode: 328 ));
        result.Add(new ISO3166Country( name: "Haiti", 										alpha2: "HT", 	alpha3: "HTI", 	numericCode: 332 ));
        result.Add(new ISO3166Country( name: "Heard Island", 								alpha2: "HM", 	alpha3: "HMD", 	numericCode: 334 ));
        result.Add(new ISO3166Country( name: "Holy See", 									alpha2: "VA", 	alpha3: "VAT", 	numericCode: 336 ));
        result.Add(new ISO3166Country( name: "Honduras", 									alpha2: "HN", 	alpha3: "HND", 	numericCode: 340 ));
        result.Add(new ISO3166Country( name: "Hong Kong", 									alpha2: "HK", 	alpha3: "HKG", 	numericCode: 344 ));
        result.Add(new ISO3166Country( name: "Hungary", 									alpha2: "HU", 	alpha3: "HUN", 	numericCode: 348 ));
        result.Add(new ISO3166Country( name: "Iceland", 									alpha2: "IS", 	alpha3: "ISL", 	numericCode: 352 ));
        result.Add(new ISO3166Country( name: "India", 										alpha2: "IN", 	alpha3: "IND", 	numericCode: 356 ));
        result.Add(new ISO3166Country( name: "Indonesia", 									alpha2: "ID", 	alpha3: "IDN", 	numericCode: 360 ));
        result.Add(new ISO3166Country( name: "Iran", 										alpha2: "IR", 	alpha3: "IRN", 	numericCode: 364 ));
        result.Add(new ISO3166Country( name: "Iraq", 										alpha2: "IQ", 	alpha3: "IRQ", 	numericCode: 368 ));
        result.Add(new ISO3166Country( name: "Ireland", 									alpha2: "IE", 	alpha3: "IRL", 	numericCode: 372 ));
        result.Add(new ISO3166Country( name: "Isle of Man", 								alpha2: "IM", 	alpha3: "IMN", 	numericCode: 833 ));
        result.Add(new ISO3166Country( name: "Israel", 									alpha2: "IL", 	alpha3: "ISR", 	numericCode: 376 ));
        result.Add(new ISO3166Country( name: "Italy", 										alpha2: "IT", 	alpha3: "ITA", 	numericCode: 380 ));
        result.Add(new ISO3166Country( name: "Jamaica", 									alpha2: "JM", 	alpha3: "JAM", 	numericCode: 388 ));
        result.Add(new ISO3166Country( name: "Japan", 										alpha2: "JP", 	alpha3: "JPN", 	numericCode: 392 ));
        result.Add(new ISO3166Country( name: "Jersey", 										alpha2: "JE", 	alpha3: "JEY", 	numericCode: 832 ));
        result.Add(new ISO3166Country( name: "Jordan", 										alpha2: "JO", 	alpha3: "JOR", 	numericCode: 400 ));
        result.Add(new ISO3166Country( name: "Kazakhstan", 								alpha2: "KZ", 	alpha3: "KAZ", 	numericCode: 398 ));
        result.Add(new ISO3166Country( name: "Kenya", 										alpha2: "KE", 	alpha3: "KEN", 	numericCode: 404 ));
        result.Add(new ISO3166Country( name: "Kiribati", 									alpha2: "KI", 	alpha3: "KIR", 	numericCode: 296 ));
        // This row and the next both use the display name "Korea"; only their codes
        // ("KP"/"PRK"/408 and "KR"/"KOR"/410) tell them apart, so callers should identify them by
        // Alpha2 or Alpha3 rather than Name.
        result.Add(new ISO3166Country( name: "Korea", 										alpha2: "KP", 	alpha3: "PRK", 	numericCode: 408 ));
        // Second "Korea" entry, found by FromAlpha2("KR"); a name match would return the previous
        // row instead.
        result.Add(new ISO3166Country( name: "Korea", 										alpha2: "KR", 	alpha3: "KOR", 	numericCode: 410 ));
        result.Add(new ISO3166Country( name: "Kuwait", 										alpha2: "KW", 	alpha3: "KWT", 	numericCode: 414 ));
        result.Add(new ISO3166Country( name: "Kyrgyzstan", 								alpha2: "KG", 	alpha3: "KGZ", 	numericCode: 417 ));
        result.Add(new ISO3166Country( name: "Lao", 										alpha2: "LA", 	alpha3: "LAO", 	numericCode: 418 ));
        result.Add(new ISO3166Country( name: "Latvia", 										alpha2: "LV", 	alpha3: "LVA", 	numericCode: 428 ));
        result.Add(new ISO3166Country( name: "Lebanon", 									alpha2: "LB", 	alpha3: "LBN", 	numericCode: 422 ));
        result.Add(new ISO3166Country( name: "Lesotho", 									alpha2: "LS", 	alpha3: "LSO", 	numericCode: 426 ));
        result.Add(new ISO3166Country( name: "Liberia", 									alpha2: "LR", 	alpha3: "LBR", 	numericCode: 430 ));
        result.Add(new ISO3166Country( name: "Libya", 										alpha2: "LY", 	alpha3: "LBY", 	numericCode: 434 ));
        result.Add(new ISO3166Country( name: "Liechtenstein", 								alpha2: "LI", 	alpha3: "LIE", 	numericCode: 438 ));
        result.Add(new ISO3166Country( name: "Lithuania", 									alpha2: "LT", 	alpha3: "LTU", 	numericCode: 440 ));
        result.Add(new ISO3166Country( name: "Luxembourg", 								alpha2: "LU", 	alpha3: "LUX", 	numericCode: 442 ));
        result.Add(new ISO3166Country( name: "Macao", 										alpha2: "MO", 	alpha3: "MAC", 	numericCode: 446 ));
        result.Add(new ISO3166Country( name: "Macedonia", 									alpha2: "MK", 	alpha3: "MKD", 	numericCode: 807 ));
        result.Add(new ISO3166Country( name: "Madagascar", 									alpha2: "MG", 	alpha3: "MDG", 	numericCode: 450 ));
        result.Add(new ISO3166Country( name: "Malawi", 									alpha2: "MW", 	alpha3: "MWI", 	numericCode: 454 ));
        result.Add(new ISO3166Country( name: "Malaysia", 									alpha2: "MY", 	alpha3: "MYS", 	numericCode: 458 ));
        result.Add(new ISO3166Country( name: "Maldives", 									alpha2: "MV", 	alpha3: "MDV", 	numericCode: 462 ));
        result.Add(new ISO3166Country( name: "Mali", 										alpha2: "ML", 	alpha3: "MLI", 	numericCode: 466 ));
        result.Add(new ISO3166Country( name: "Malta", 										alpha2: "MT", 	alpha3: "MLT", 	numericCode: 470 ));
        result.Add(new ISO3166Country( name: "Marshall Islands", 							alpha2: "MH", 	alpha3: "MHL", 	numericCode: 584 ));
        result.Add(new ISO3166Country( name: "Martinique", 								alpha2: "MQ", 	alpha3: "MTQ", 	numericCode: 474 ));
        result.Add(new ISO3166Country( name: "Mauritania", 								alpha2: "MR", 	alpha3: "MRT", 	numericCode: 478 ));
        result.Add(new ISO3166Country( name: "Mauritius", 									alpha2: "MU", 	alpha3: "MUS", 	numericCode: 480 ));
        // The three-letter code here ("MYT") shares no first letter with the two-letter code
        // ("YT"), so neither code can be built from the other.
        result.Add(new ISO3166Country( name: "Mayotte", 									alpha2: "YT", 	alpha3: "MYT", 	numericCode: 175 ));
        result.Add(new ISO3166Country( name: "Mexico", 										alpha2: "MX", 	alpha3: "MEX", 	numericCode: 484 ));
        result.Add(new ISO3166Country( name: "Micronesia", 								alpha2: "FM", 	alpha3: "FSM", 	numericCode: 583 ));
        result.Add(new ISO3166Country( name: "Moldova", 									alpha2: "MD", 	alpha3: "MDA", 	numericCode: 498 ));
        result.Add(new ISO3166Country( name: "Monaco", 										alpha2: "MC", 	alpha3: "MCO", 	numericCode: 492 ));
        result.Add(new ISO3166Country( name: "Mongolia", 									alpha2: "MN", 	alpha3: "MNG", 	numericCode: 496 ));
        result.Add(new ISO3166Country( name: "Montenegro", 								alpha2: "ME", 	alpha3: "MNE", 	numericCode: 499 ));
        result.Add(new ISO3166Country( name: "Montserrat", 								alpha2: "MS", 	alpha3: "MSR", 	numericCode: 500 ));
        result.Add(new ISO3166Country( name: "Morocco", 									alpha2: "MA", 	alpha3: "MAR", 	numericCode: 504 ));
        result.Add(new ISO3166Country( name: "Mozambique", 								alpha2: "MZ", 	alpha3: "MOZ", 	numericCode: 508 ));
        // This row's numeric code is 104, far below its neighbours in the 500s, another case where
        // numeric order and table order differ.
        result.Add(new ISO3166Country( name: "Myanmar", 									alpha2: "MM", 	alpha3: "MMR", 	numericCode: 104 ));
        result.Add(new ISO3166Country( name: "Namibia", 									alpha2: "NA", 	alpha3: "NAM", 	numericCode: 516 ));
        result.Add(new ISO3166Country( name: "Nauru", 										alpha2: "NR", 	alpha3: "NRU", 	numericCode: 520 ));
        result.Add(new ISO3166Country( name: "Nepal", 										alpha2: "NP", 	alpha3: "NPL", 	numericCode: 524 ));
        result.Add(new ISO3166Country( name: "Netherlands", 								alpha2: "NL", 	alpha3: "NLD", 	numericCode: 528 ));
        result.Add(new ISO3166Country( name: "New Caledonia", 								alpha2: "NC", 	alpha3: "NCL", 	numericCode: 540 ));
        result.Add(new ISO3166Country( name: "New Zealand", 								alpha2: "NZ", 	alpha3: "NZL", 	numericCode: 554 ));
        result.Add(new ISO3166Country( name: "Nicaragua", 									alpha2: "NI", 	alpha3: "NIC", 	numericCode: 558 ));
        result.Add(new ISO3166Country( name: "Niger", 										alpha2: "NE", 	alpha3: "NER", 	numericCode: 562 ));
        result.Add(new ISO3166Country( name: "Nigeria", 									alpha2: "NG", 	alpha3: "NGA", 	numericCode: 566 ));
        result.Add(new ISO3166Country( name: "Niue", 										alpha2: "NU", 	alpha3: "NIU", 	numericCode: 570 ));
        result.Add(new ISO3166Country( name: "Norfolk Island", 							alpha2: "NF", 	alpha3: "NFK", 	numericCode: 574 ));
        result.Add(new ISO3166Country( name: "Northern Mariana", 							alpha2: "MP", 	alpha3: "MNP", 	numericCode: 580 ));
        result.Add(new ISO3166Country( name: "Norway", 										alpha2: "NO", 	alpha3: "NOR", 	numericCode: 578 ));
        result.Add(new ISO3166Country( name: "Oman", 										alpha2: "OM", 	alpha3: "OMN", 	numericCode: 512 ));
        result.Add(new ISO3166Country( name: "Pakistan", 									alpha2: "PK", 	alpha3: "PAK", 	numericCode: 586 ));
        result.Add(new ISO3166Country( name: "Palau", 										alpha2: "PW", 	alpha3: "PLW", 	numericCode: 585 ));
        result.Add(new ISO3166Country( name: "Palestine, State of", 						alpha2: "PS", 	alpha3: "PSE", 	numericCode: 275 ));
        result.Add(new ISO3166Country( name: "Panama", 										alpha2: "PA", 	alpha3: "PAN", 	numericCode: 591 ));
        result.Add(new ISO3166Country( name: "Papua New Guinea", 							alpha2: "PG", 	alpha3: "PNG", 	numericCode: 598 ));
        result.Add(new ISO3166Country( name: "Paraguay", 									alpha2: "PY", 	alpha3: "PRY", 	numericCode: 600 ));
        result.Add(new ISO3166Country( name: "Peru", 										alpha2: "PE", 	alpha3: "PER", 	numericCode: 604 ));
        result.Add(new ISO3166Country( name: "Philippines", 								alpha2: "PH", 	alpha3: "PHL", 	numericCode: 608 ));
        result.Add(new ISO3166Country( name: "Pitcairn", 									alpha2: "PN", 	alpha3: "PCN", 	numericCode: 612 ));
        result.Add(new ISO3166Country( name: "Poland", 										alpha2: "PL", 	alpha3: "POL", 	numericCode: 616 ));
        result.Add(new ISO3166Country( name: "Portugal", 									alpha2: "PT", 	alpha3: "PRT", 	numericCode: 620 ));
        result.Add(new ISO3166Country( name: "Puerto Rico", 								alpha2: "PR", 	alpha3: "PRI", 	numericCode: 630 ));
        result.Add(new ISO3166Country( name: "Qatar", 										alpha2: "QA", 	alpha3: "QAT", 	numericCode: 634 ));
        // Another name with a non-ASCII letter ("é"); Name is only stored and never compared.
        result.Add(new ISO3166Country( name: "Réunion", 									alpha2: "RE", 	alpha3: "REU", 	numericCode: 638 ));
        result.Add(new ISO3166Country( name: "Romania", 									alpha2: "RO", 	alpha3: "ROU", 	numericCode: 642 ));
        result.Add(new ISO3166Country( name: "Russian Federation", 						alpha2: "RU", 	alpha3: "RUS", 	numericCode: 643 ));
        result.Add(new ISO3166Country( name: "Rwanda", 										alpha2: "RW", 	alpha3: "RWA", 	numericCode: 646 ));
        result.Add(new ISO3166Country( name: "Saint Barthélemy", 							alpha2: "BL", 	alpha3: "BLM", 	numericCode: 652 ));
        result.Add(new ISO3166Country( name: "Saint Helena", 								alpha2: "SH", 	alpha3: "SHN", 	numericCode: 654 ));
        result.Add(new ISO3166Country( name: "Saint Kitts and Nevis", 						alpha2: "KN", 	alpha3: "KNA", 	numericCode: 659 ));
        result.Add(new ISO3166Country( name: "Saint Lucia", 								alpha2: "LC", 	alpha3: "LCA", 	numericCode: 662 ));
        result.Add(new ISO3166Country( name: "Saint Martin", 								alpha2: "MF", 	alpha3: "MAF", 	numericCode: 663 ));
        result.Add(new ISO3166Country( name: "Saint Pierre", 								alpha2: "PM", 	alpha3: "SPM", 	numericCode: 666 ));
        result.Add(new ISO3166Country( name: "Saint Vincent", 								alpha2: "VC", 	alpha3: "VCT", 	numericCode: 670 ));
        result.Add(new ISO3166Country( name: "Samoa", 										alpha2: "WS", 	alpha3: "WSM", 	numericCode: 882 ));
        result.Add(new ISO3166Country( name: "San Marino", 								alpha2: "SM", 	alpha3: "SMR", 	numericCode: 674 ));
        result.Add(new ISO3166Country( name: "Sao Tome", 									alpha2: "ST", 	alpha3: "STP", 	numericCode: 678 ));
        result.Add(new ISO3166Country( name: "Saudi Arabia", 								alpha2: "SA", 	alpha3: "SAU", 	numericCode: 682 ));
        result.Add(new ISO3166Country( name: "Senegal", 									alpha2: "SN", 	alpha3: "SEN", 	numericCode: 686 ));
        result.Add(new ISO3166Country( name: "Serbia", 										alpha2: "RS", 	alpha3: "SRB", 	numericCode: 688 ));
        result.Add(new ISO3166Country( name: "Seychelles", 									alpha2: "SC", 	alpha3: "SYC", 	numericCode: 690 ));
        result.Add(new ISO3166Country( name: "Sierra Leone", 								alpha2: "SL", 	alpha3: "SLE", 	numericCode: 694 ));
        result.Add(new ISO3166Country( name: "Singapore", 									alpha2: "SG", 	alpha3: "SGP", 	numericCode: 702 ));
        result.Add(new ISO3166Country( name: "Sint Maarten", 								alpha2: "SX", 	alpha3: "SXM", 	numericCode: 534 ));
        result.Add(new ISO3166Country( name: "Slovakia", 									alpha2: "SK", 	alpha3: "SVK", 	numericCode: 703 ));
        result.Add(new ISO3166Country( name: "Slovenia", 									alpha2: "SI", 	alpha3: "SVN", 	numericCode: 705 ));
        // Numeric codes below 100, such as 90 here, are again stored without leading zeros.
        result.Add(new ISO3166Country( name: "Solomon Islands", 							alpha2: "SB", 	alpha3: "SLB", 	numericCode: 90 ));
        result.Add(new ISO3166Country( name: "Somalia", 									alpha2: "SO", 	alpha3: "SOM", 	numericCode: 706 ));
        result.Add(new ISO3166Country( name: "South Africa", 								alpha2: "ZA", 	alpha3: "ZAF", 	numericCode: 710 ));
        result.Add(new ISO3166Country( name: "South Georgia", 								alpha2: "GS", 	alpha3: "SGS", 	numericCode: 239 ));
        result.Add(new ISO3166Country( name: "South Sudan", 								alpha2: "SS", 	alpha3: "SSD", 	numericCode: 728 ));
        result.Add(new ISO3166Country( name: "Spain", 										alpha2: "ES", 	alpha3: "ESP", 	numericCode: 724 ));
        result.Add(new ISO3166Country( name: "Sri Lanka", 									alpha2: "LK", 	alpha3: "LKA", 	numericCode: 144 ));
        result.Add(new ISO3166Country( name: "Sudan", 										alpha2: "SD", 	alpha3: "SDN", 	numericCode: 729 ));
        result.Add(new ISO3166Country( name: "Suriname", 									alpha2: "SR", 	alpha3: "SUR", 	numericCode: 740 ));
        result.Add(new ISO3166Country( name: "Svalbard", 									alpha2: "SJ", 	alpha3: "SJM", 	numericCode: 744 ));
        result.Add(new ISO3166Country( name: "Swaziland", 									alpha2: "SZ", 	alpha3: "SWZ", 	numericCode: 748 ));
        result.Add(new ISO3166Country( name: "Sweden", 										alpha2: "SE", 	alpha3: "SWE", 	numericCode: 752 ));
        // The two-letter code "CH" has no letter in common with the start of the name, yet
        // FromAlpha2("CH") finds this row because the match is on Alpha2 alone.
        result.Add(new ISO3166Country( name: "Switzerland", 								alpha2: "CH", 	alpha3: "CHE", 	numericCode: 756 ));
        result.Add(new ISO3166Country( name: "Syria", 										alpha2: "SY", 	alpha3: "SYR", 	numericCode: 760 ));
        // The numeric code 158 sits between 760 and 762 in table order.
        result.Add(new ISO3166Country( name: "Taiwan", 										alpha2: "TW", 	alpha3: "TWN", 	numericCode: 158 ));
        result.Add(new ISO3166Country( name: "Tajikistan", 								alpha2: "TJ", 	alpha3: "TJK", 	numericCode: 762 ));
        result.Add(new ISO3166Country( name: "Tanzania", 									alpha2: "TZ", 	alpha3: "TZA", 	numericCode: 834 ));
        result.Add(new ISO3166Country( name: "Thailand", 									alpha2: "TH", 	alpha3: "THA", 	numericCode: 764 ));
        result.Add(new ISO3166Country( name: "Timor-Leste", 								alpha2: "TL", 	alpha3: "TLS", 	numericCode: 626 ));
        result.Add(new ISO3166Country( name: "Togo", 										alpha2: "TG", 	alpha3: "TGO", 	numericCode: 768 ));
        result.Add(new ISO3166Country( name: "Tokelau", 									alpha2: "TK", 	alpha3: "TKL", 	numericCode: 772 ));
        result.Add(new ISO3166Country( name: "Tonga", 										alpha2: "TO", 	alpha3: "TON", 	numericCode: 776 ));
        result.Add(new ISO3166Country( name: "Trinidad and Tobago", 						alpha2: "TT", 	alpha3: "TTO", 	numericCode: 780 ));
        result.Add(new ISO3166Country( name: "Tunisia", 									alpha2: "TN", 	alpha3: "TUN", 	numericCode: 788 ));
        result.Add(new ISO3166Country( name: "Turkey", 										alpha2: "TR", 	alpha3: "TUR", 	numericCode: 792 ));
        result.Add(new ISO3166Country( name: "Turkmenistan", 								alpha2: "TM", 	alpha3: "TKM", 	numericCode: 795 ));
        result.Add(new ISO3166Country( name: "Turks and Caicos", 							alpha2: "TC", 	alpha3: "TCA", 	numericCode: 796 ));
        result.Add(new ISO3166Country( name: "Tuvalu", 										alpha2: "TV", 	alpha3: "TUV", 	numericCode: 798 ));
        result.Add(new ISO3166Country( name: "Uganda", 										alpha2: "UG", 	alpha3: "UGA", 	numericCode: 800 ));
        result.Add(new ISO3166Country( name: "Ukraine", 									alpha2: "UA", 	alpha3: "UKR", 	numericCode: 804 ));
        result.Add(new ISO3166Country( name: "United Arab Emirates", 						alpha2: "AE", 	alpha3: "ARE", 	numericCode: 784 ));
        result.Add(new ISO3166Country( name: "United Kingdom", 							alpha2: "GB", 	alpha3: "GBR", 	numericCode: 826 ));
        // This row and the next both have the display name "USA" but different codes
        // ("US"/"USA"/840 and "UM"/"UMI"/581). FromAlpha2("US") returns this row and
        // FromAlpha2("UM") the next; a name match would always give this one.
        result.Add(new ISO3166Country( name: "USA", 										alpha2: "US", 	alpha3: "USA", 	numericCode: 840 ));
        // Second "USA" entry, reachable only through its own codes.
        result.Add(new ISO3166Country( name: "USA", 										alpha2: "UM", 	alpha3: "UMI", 	numericCode: 581 ));
        result.Add(new ISO3166Country( name: "Uruguay", 									alpha2: "UY", 	alpha3: "URY", 	numericCode: 858 ));
        result.Add(new ISO3166Country( name: "Uzbekistan", 								alpha2: "UZ", 	alpha3: "UZB", 	numericCode: 860 ));
        result.Add(new ISO3166Country( name: "Vanuatu", 									alpha2: "VU", 	alpha3: "VUT", 	numericCode: 548 ));
        result.Add(new ISO3166Country( name: "Venezuela", 									alpha2: "VE", 	alpha3: "VEN", 	numericCode: 862 ));
        result.Add(new ISO3166Country( name: "Viet Nam", 									alpha2: "VN", 	alpha3: "VNM", 	numericCode: 704 ));
        // This row and the next both use the name "Virgin Islands" and differ in codes
        // ("VG"/"VGB"/92 and "VI"/"VIR"/850), so Name alone cannot tell them apart.
        result.Add(new ISO3166Country( name: "Virgin Islands", 							alpha2: "VG", 	alpha3: "VGB", 	numericCode: 92 ));
        // Second "Virgin Islands" entry, found by FromAlpha2("VI").
        result.Add(new ISO3166Country( name: "Virgin Islands", 							alpha2: "VI", 	alpha3: "VIR", 	numericCode: 850 ));
        result.Add(new ISO3166Country( name: "Wallis and Futuna", 							alpha2: "WF", 	alpha3: "WLF", 	numericCode: 876 ));
        result.Add(new ISO3166Country( name: "Western Sahara", 							alpha2: "EH", 	alpha3: "ESH", 	numericCode: 732 ));
        result.Add(new ISO3166Country( name: "Yemen", 										alpha2: "YE", 	alpha3: "YEM", 	numericCode: 887 ));
        result.Add(new ISO3166Country( name: "Zambia", 										alpha2: "ZM", 	alpha3: "ZMB", 	numericCode: 894 ));
        // Last row, so FromAlpha2("ZW") performs the full 249 comparisons before matching.
        result.Add(new ISO3166Country( name: "Zimbabwe", 									alpha2: "ZW", 	alpha3: "ZWE", 	numericCode: 716 ));
        // The filled collection is handed back to the Collection getter, which stores it in
        // _collection for later reads.
        return result;
    }
    #endregion
}
