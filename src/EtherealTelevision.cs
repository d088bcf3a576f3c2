/*
 * Shows the scanner's live texture as this renderer's emission map.
 */
using UnityEngine;

public class EtherealTelevision : MonoBehaviour {
    public EtherealScanner scanner;

    void Start() {
        GetComponent<Renderer>().material.SetTexture("_EmissionMap", scanner.GetScanTexture());
    }
}
