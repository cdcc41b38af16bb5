/*
 * Collects up to three device identifiers on Android through JNI and packs them into a UserId,
 * whose AsId picks the first one present. resolve fills advertisingId with Unity's
 * deviceUniqueIdentifier first. It overwrites that value with the Google advertising ID only if
 * every Java call before it succeeds. The telephony device ID travels as deviceId and the secure
 * android_id as deviceOsId.
 */
using System;
using UnityEngine;

namespace Adman {
    public class UserId {
        public readonly String advertisingId;
        public readonly String deviceId;
        public readonly String deviceOsId;
        /// <summary>
        /// Neither the constructor nor resolve sets this, so it stays null until a caller assigns
        /// it.
        /// </summary>
        public String userId;

        public UserId(String advertId, String deviceId, String osId) {
            this.advertisingId = advertId;
            this.deviceId = deviceId;
            this.deviceOsId = osId;
        }

        public bool IsEmpty() {
            return advertisingId == null && deviceId == null && deviceOsId == null;
        }

        /// <summary>
        /// Priority is advertising ID, then deviceId, then deviceOsId; e.g. (null, "123", "abc")
        /// gives "123". Returns null exactly when IsEmpty is true.
        /// </summary>
        public String AsId() {
            return (advertisingId != null) ? advertisingId
            : (deviceId != null) ? deviceId
            : (deviceOsId != null) ? deviceOsId
            : null;
        }

        public override string ToString() {
            return String.Format("userId={0}, advertId={1}, deviceId={2}, deviceOsId={3}",
                userId, advertisingId, deviceId, deviceOsId);
        }
    }

    public class UserIdResolver {
        private static readonly string Tag = "UserIdResolver";

        public static UserId resolve() {
            string androidId = null;
            string imsi = null;
            string advertisingId = SystemInfo.deviceUniqueIdentifier;

            // All Java calls share one try block, so the first failure skips the rest and keeps
            // what was already fetched: if getDeviceId throws, androidId is set, imsi stays null
            // and advertisingId keeps the Unity value.
            try {
                AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"); 
                AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");

                AndroidJavaClass secure = new AndroidJavaClass ("android.provider.Settings$Secure");

                androidId = secure.CallStatic<String>("getString", contentResolver, "android_id");

                AndroidJavaObject telephonyManager = currentActivity.Call<AndroidJavaObject>("getSystemService", "phone");
                imsi = telephonyManager.Call<string>("getDeviceId");

                AndroidJavaClass advertIdClient = new AndroidJavaClass ("com.google.android.gms.ads.identifier.AdvertisingIdClient");

                AndroidJavaObject advertIdInfo = advertIdClient.CallStatic<AndroidJavaObject> ("getAdvertisingIdInfo", currentActivity);
                advertisingId = advertIdInfo.Call<String>("getId").ToString();
            } catch (System.Exception e) {
                Debug.Log(e);
            }

            // The order maps imsi to deviceId and androidId to deviceOsId.
            UserId userId = new UserId(advertisingId, imsi, androidId);
            Debug.Log(Tag + ": " + userId.ToString());
            return userId;
        }
    }
}
