/*
 * Turns every station part about this object's up axis each frame, at a rate scaled by speedMod
 * and partsSpeed[i][1]. The server accumulates elapsed time in a synced timer. The first hook call
 * on a client rotates the parts ahead by that received time.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(sendInterval = 0.1f, channel = 2)]
public partial class DamagedStationAnimationNetworkSync : NetworkBehaviour {
    public float speedMod;
	public Transform[] stationParts;

    [SyncVar (hook = "OnTimerChanged")]
    private float m_timer = 0;
    private bool m_isInit = false;

    public void OnTimerChanged(float value) {
        if (m_isInit) {
            return;
        }
        // The flag is set before rotating, so later timer updates are ignored and only one
        // catch-up rotation is applied.
        m_isInit = true;
        for (int i = 0; i < stationParts.Length; i++) {
            stationParts[i].Rotate(transform.up, value * partsSpeed[i][1] * speedMod);
        }
    }

    public void Update() {
        if (isServer) {
            m_timer += Time.deltaTime;
        }
        for (int i = 0; i < stationParts.Length; i++) {
            stationParts[i].Rotate(transform.up, Time.deltaTime * partsSpeed[i][1] * speedMod);
        }
    }
}
