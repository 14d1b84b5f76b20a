// Stand-in for the AddWatermark plug-in. The real one draws an overlay on screen; this one
// records that it is active and logs it.
namespace AddWatermark {
    public static class Plugin {
        public const string GUID = "addwatermark";
    }

    public static class API {
        public static bool IsActive { get; private set; }

        public static void ActivateWatermark() {
            IsActive = true;
            UnityEngine.Debug.Log("Watermark active");
        }
    }
}
