using UnityEngine;
using Adman;

/// <summary>
/// Demo component that loads one ad, shows it as soon as it is ready, and tells it about screen
/// rotations.
/// </summary>
public class LanridorAdman : MonoBehaviour {

    public int appId;
    private bool prepared;
    private ScreenOrientation old;
    private Adman.Adman adm;
    // Use this for initialization
    private void Start () {
        Debug.Log("<color=red>ADMAN NEW!!!</color>");
        adm = new Adman.Adman(this, new AdmanId(appId));
        old = Screen.orientation;
        adm.SetPreview(11);
        // This handler is attached in Start, before the first Update calls Prepare, so the ready
        // state is never raised before anyone listens.
        adm.StateChanged += delegate(AdmanState state) {
            // AdmanState.ReadyForPlayback indicates we are ready to show ads
            // Let's show ads when it happens!
            if (state == AdmanState.ReadyForPlayback) {
                adm.Show();
                Debug.Log("<color=red>ADMAN SHOW!!!</color>");
            }
        };
    }
       
    // Update is called once per frame
    private void Update () {
        // The flag makes Prepare run exactly once, on the first frame.
        if (!prepared) {
            adm.Prepare();
            prepared = true;
        }
        // Old is seeded in Start, so Rotate fires only on a real orientation change.
        if (old != Screen.orientation) {
            old = Screen.orientation;
            adm.Rotate ();
        }
    }
}
