/*
 * Renders a 192 by 128 false-colour scan of the scene into a texture, one row per frame, by
 * raycasting from viewBasis. rowNumber 256 means idle; Activate clears the pixels and starts at
 * row 0, and after row 127 the scan wraps to 0 and repeats. EtherealTelevision shows it through
 * GetScanTexture.
 */
using UnityEngine;

public class EtherealScanner : Saveable {
    private int rowNumber = 256;

    public Transform viewBasis;
    public float baseY;
    public LaboratoryButton button;
    public bool isSpecialCase;

    private Texture2D scan;
    private Color[] pixelArray;

    private void Awake() {
        scan = new Texture2D(192, 128);
        scan.wrapMode = TextureWrapMode.Clamp;
        scan.filterMode = FilterMode.Point;
        pixelArray = new Color[192 * 128];
        scan.SetPixels(pixelArray);
        scan.Apply();
    }

    public Texture2D GetScanTexture() {
        return scan;
    }

    private void Update() {
        if (rowNumber < 256) {
            for (int i = 0; i < 192; i++) {
                Color pixelColor = Color.black;
                // Row 0 aims up at dirY 0.99 and row 127 down at -0.99; columns span dirX -1.49 to
                // 1.49 against a forward of 1.
                float dirY = (63.5f - rowNumber) / 64;
                float dirX = (i - 95.5f) / 64;
                Vector3 dir = viewBasis.TransformDirection(new Vector3(dirX, dirY, 1));
                RaycastHit hit;
                if (Physics.Raycast(viewBasis.position, dir, out hit, 100)) {
                    float y = baseY;
                    if (isSpecialCase && hit.point.x > transform.position.x - 11.1f) {
                        y -= 4;
                    }
                    // Brightness grows with the square of height above baseY over 5; hits more
                    // than 5 above it stay black.
                    float height = Mathf.Pow(Mathf.Max(0, hit.point.y - y) / 5, 2);
                    if (height < 0 || height > 1) {
                        height = 0;
                    }
                    if (isSpecialCase && hit.point.x > transform.position.x - 11.1f && hit.point.x < transform.position.x - 10.9f && Mathf.Abs(hit.point.z - transform.position.z) <= 4f && hit.point.y > 0) {
                        height = 1;
                    } 
                    pixelColor = new Color(height, 0, height);
                }
                // Texture rows count from the bottom, so row 0 is written to the top row.
                pixelArray[192 * (127 - rowNumber) + i] = pixelColor;
            }

            rowNumber++;
            scan.SetPixels(pixelArray);
            scan.Apply();
            if (rowNumber >= 128) {
                rowNumber = 0;
            }
        }
    }

    public void Activate() {
        for (int i = 0; i < 192 * 128; i++) {
            pixelArray[i] = Color.black;
        }
        rowNumber = 0;
    }

    public override string Save() {
        return (rowNumber < 256).ToString();
    }

    public override void Load(string saveData) {
        bool load = bool.Parse(saveData);
        if (load) {
            Activate();
        }
    }
}
