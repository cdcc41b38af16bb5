/*
 * Identifies an app with an optional zone. merge builds a new identity from another one.
 */
namespace Adman
{
    public class AdmanId
    {
        public int appId { get; private set; }
        public int? zoneId { get; private set; }

        public AdmanId(int appId) : this(appId, null) {}

        public AdmanId(int appId, int? zoneId) {
            this.appId = appId;
            this.zoneId = zoneId;
        }

        /// <summary>
        /// Takes the other id's appId and keeps this zone only when the other has none: (1,
        /// 5).merge((2, null)) gives (2, 5).
        /// </summary>
        public AdmanId merge(AdmanId admanId) {
            var z = admanId.zoneId != null ? admanId.zoneId : this.zoneId;
        	return new AdmanId(admanId.appId, z);
        }

        public static AdmanId AsAppAndZoneId(int appId, int zoneId)
        {
            return new AdmanId(appId, zoneId);
        }

        public static AdmanId AsAppId(int appId)
        {
            return new AdmanId(appId, null);
        }
    }
}
