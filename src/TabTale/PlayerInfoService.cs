/*
 * Reads the stored player id from TTPlayerPrefs under the "playerId" key, passing "0" as the
 * default, and returns it as a string or as a long.
 */
using System;
namespace TabTale
{
    public class PlayerInfoService
    {
        public PlayerInfoService () { }

        // Player Id
        // ---------

        public string PlayerId {
            get {
                return TTPlayerPrefs.GetValue(_keyPlayerId, "0");
            }
        }

        public long NumericalPlayerId {
            get {
                // Convert.ToInt64 throws if the stored text is not a valid 64-bit integer; the
                // default "0" gives 0.
                return Convert.ToInt64 (PlayerId);
            }
        }

        // Members
        // -------

        private const string _keyPlayerId = "playerId";
    }
}
