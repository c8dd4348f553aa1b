using UnityEngine;
using UnityEngine.Networking;

// Records OnStartClient/OnStartLocalPlayer calls and forwards them to another behaviour
[NetworkSettings(channel = 1, sendInterval = 0.1f)]
public class NetworkClientCallbackProxy : NetworkBehaviour
{
    public bool startClient = false;
    public bool startLocalPlayer = false;

    public override void OnStartClient()
    {
        startClient = true;
    }

    public override void OnStartLocalPlayer()
    {
        startLocalPlayer = true;
    }

    /// <summary>
    /// Replays the recorded start callbacks to a receiver that may have been attached after UNet
    /// invoked them.
    /// </summary>
    public void GetCallback(NetworkBehaviour receiver)
    {
        if (startClient)
        {
            receiver.OnStartClient();
        }

        if (startLocalPlayer)
        {
            receiver.OnStartLocalPlayer();
        }
    }

    // NETWORK REFLECTION DOESN'T WORK ON FAKE MONOBEHAVIOUR TYPE CLASSES
    // THIS IS RUBBISH DUMMY FUNCTIONALITY TO GET PAST NRE
    private void UNetVersion()
    {
    }

    /// <summary>
    /// Matches the channel in the NetworkSettings attribute.
    /// </summary>
    public override int GetNetworkChannel()
    {
        return 1;
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // Returning false reports nothing changed, so this behaviour never sends state.
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
