/*
 * Makes a tube appear to loop by keeping the marble within 50 units of this object along local z;
 * beyond that, it is shifted 80 units back the other way. Visibility of two tube halves, their
 * caps and the control room's position are switched to match. The marble is found through the main
 * camera's MarbleCamera, and nothing happens when it is missing or more than 18 units out on local
 * x. Outside ±20 on z the marble's side picks the layout; inside, the camera's position does.
 */
using UnityEngine;

public class TrippyTubes : MonoBehaviour
{
    public GameObject backTube;
    public GameObject frontTube;
    public GameObject backCap;
    public GameObject frontCap;
    public GameObject controlRoom;

    private void Update()
    {
        // Read before the early returns and used only in the central zone.
        Vector3 camDiff = transform.InverseTransformPoint(Camera.main.transform.position);

        //move things AROUND
        MarbleCamera cam = Camera.main.GetComponent<MarbleCamera>();
        if(cam == null)
        {
            return;
        }
        if(cam.marble == null)
        {
            return;
        }
        Vector3 marbDiff = transform.InverseTransformPoint(cam.marble.transform.position);
        if(marbDiff.x < -18 || marbDiff.x > 18)
        {
            return;
        }

        // For example, a marble at local z 55 moves to -25, the back tube is shown, and the
        // control room goes to -40.
        if(marbDiff.z > 50)
        {
            cam.marble.transform.position += transform.TransformVector(new Vector3(0, 0, -80));
            frontTube.SetActive(false);
            backTube.SetActive(true);
            frontCap.SetActive(true);
            backCap.SetActive(false);
            controlRoom.transform.localPosition = new Vector3(0, 0, -40);
        }
        else if(marbDiff.z < -50)
        {
            cam.marble.transform.position += transform.TransformVector(new Vector3(0, 0, 80));
            frontTube.SetActive(true);
            backTube.SetActive(false);
            frontCap.SetActive(false);
            backCap.SetActive(true);
            controlRoom.transform.localPosition = new Vector3(0, 0, 40);
        }
        // Read again after a possible wrap, so the checks below see the new position.
        marbDiff = transform.InverseTransformPoint(cam.marble.transform.position);

        if(marbDiff.z > 20)
        {
            //show back tube 
            frontTube.SetActive(true);
            backTube.SetActive(false);
            frontCap.SetActive(false);
            backCap.SetActive(true);
            controlRoom.transform.localPosition = new Vector3(0, 0, 40);
        }
        else if(marbDiff.z < -20)
        {
            //show front tube
            frontTube.SetActive(false);
            backTube.SetActive(true);
            frontCap.SetActive(true);
            backCap.SetActive(false);
            controlRoom.transform.localPosition = new Vector3(0, 0, -40);
        }
        else
        {
            // Near the center line and low down, the current layout is left as it is.
            if(Mathf.Abs(marbDiff.x) < 2 && marbDiff.y < 4)
            {

            }
            else
            {
                // With the camera inside the tube's cross-section, within 6 units sideways and at
                // most 6 units up, the sign of its z picks which half to hide.
                if(Mathf.Abs(camDiff.x) <= 6 && camDiff.y <= 6 && camDiff.z > 0)
                {
                    //show front tube;
                    frontTube.SetActive(false);
                    backTube.SetActive(true);
                    frontCap.SetActive(true);
                    backCap.SetActive(false);
                    controlRoom.transform.localPosition = new Vector3(0, 0, -40);
                }
                else if(Mathf.Abs(camDiff.x) <= 6 && camDiff.y <= 6)
                {
                    //show back tube;
                    frontTube.SetActive(true);
                    backTube.SetActive(false);
                    frontCap.SetActive(false);
                    backCap.SetActive(true);
                    controlRoom.transform.localPosition = new Vector3(0, 0, 40);
                }
                else
                {
                    //show all tubes
                    frontTube.SetActive(false);
                    backTube.SetActive(false);
                    frontCap.SetActive(true);
                    backCap.SetActive(true);
                }
            }

        }
    }
}
