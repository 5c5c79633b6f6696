/*
 * Implements IAudience by passing birth year, age and audience-mode calls to the audience object
 * obtained from PSDKMgr.Instance. Init, marked [PostConstruct], must run before any of these
 * calls, since _psdkAudience is unset until then.
 */
using TabTale.Plugins.PSDK;

namespace TabTale
{
    public class PsdkAudienceProvider : IAudience
    {
        #region public

        public PsdkAudienceProvider () { }

        [PostConstruct]
        public void Init ()
        {
            // The audience object is fetched once here and kept, so later calls reuse it rather
            // than calling PSDKMgr again.
            _psdkAudience = PSDKMgr.Instance.GetAudience ();
        }
        #endregion

        #region IAudience implementation
        public void SetBirthYear (int birthYear)
        {
            _psdkAudience.SetBirthYear (birthYear);
        }

        public int GetAge ()
        {
            return _psdkAudience.GetAge ();
        }

        public PSDKAudienceMode GetAudienceMode ()
        {
            return _psdkAudience.GetAudienceMode ();
        }

        #endregion

        private IPsdkAudience _psdkAudience;
    }
}
