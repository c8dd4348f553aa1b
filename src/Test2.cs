using UnityEngine.Networking;
using UnityEngine;

/// <summary>
/// Logs the UNet client start callbacks when they fire.
/// </summary>
public class Test2 : NetworkBehaviour
{

    public override void OnStartClient()
    {
        Debug.Log("OnStartClient");
    }

    public override void OnStartLocalPlayer()
    {
        Debug.Log("OnStartLocalPlayer");
    }

    // NETWORK REFLECTION DOESN'T WORK ON FAKE MONOBEHAVIOUR TYPE CLASSES
    // THIS IS RUBBISH DUMMY FUNCTIONALITY TO GET PAST NRE
    private void UNetVersion()
    {
    }

    /// <summary>
    /// Returning false reports no changes, so this behaviour sends no state.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
