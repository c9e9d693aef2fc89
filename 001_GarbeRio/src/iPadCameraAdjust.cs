using UnityEngine;
using System;

public class iPadCameraAdjust : MonoBehaviour {
    private const double DEFAULT_HEIGHT = 960;
    private const double DEFAULT_WIDTH = 640;
    /// <summary>
    /// 960 / 640, height over width, portrait.
    /// </summary>
    public const double DEFAULT_AR = 1.5;
    private const double DEFAULT_ORTO_SIZE = 20;
    private SimpleSprite blockerLeft, blockerRight;
    Vector3 origPos;

    void Awake()
    {
        blockerLeft = transform.FindChild("BlockerLeft").GetComponent<SimpleSprite>();
        blockerRight = transform.FindChild("BlockerRight").GetComponent<SimpleSprite>();
        origPos = transform.position;
    }

    public void ResetCamera()
    {
        transform.position = origPos;
        GetComponent<Camera>().orthographicSize = (float)DEFAULT_ORTO_SIZE;
    }

    /// <summary>
    /// Reruns Start to recalculate the camera displacement.
    /// </summary>
    public void Readjust()
    {
        Start();
    }

    public void Start() {
        Camera cam = GetComponent<Camera>();
        double ar = (double)cam.pixelHeight / (double)cam.pixelWidth;
        if (ar < DEFAULT_AR || MainSupport.CameraPixelPerfect) // Canvas ortho size is the limiting factor. Sprite blockers are shown
        {   
            // Both are set so the state holds whether or not the sprite has applied hideAtStart
            // yet.
            blockerLeft.hideAtStart = false;
            blockerRight.hideAtStart = false;
            blockerLeft.Hide(false);
            blockerRight.Hide(false);
        }
        else // Camera ortho size is the limiting factor. Sprite blockers are hidden
        {
            blockerLeft.hideAtStart = true;
            blockerRight.hideAtStart = true;
            blockerLeft.Hide(true);
            blockerRight.Hide(true);
        }


        // set ortho to make sure canvas is shown with 20 == Canvas height and 13.333 to 640
        double orthoSize = DEFAULT_ORTO_SIZE;
        double yShift = 0;
        if (ar > DEFAULT_AR)
        {   // changing camera ortho size by the ratio to default aspect ratio (AR)
            // Example: 1136x640 gives ar ≈ 1.775, so orthoSize ≈ 23.67 and yShift ≈ 3.67.
            orthoSize = DEFAULT_ORTO_SIZE / DEFAULT_AR * ar;
            yShift = orthoSize - DEFAULT_ORTO_SIZE;
        }
        // Half-height of pixelHeight/48 makes one world unit equal 24 pixels. Example: 1536 pixels
        // gives 32.
        double orthoSizePixelPerfect = 0.5 / 24 * cam.pixelHeight;
        if (orthoSizePixelPerfect > orthoSize && MainSupport.CameraPixelPerfect)
        {
            orthoSize = orthoSizePixelPerfect;
            yShift = orthoSize - DEFAULT_ORTO_SIZE;
        }
        // yShift is positive only when orthoSize grew past 20. Moving down by the growth keeps the
        // canvas top edge fixed.
        if (yShift > 0)
        {
            cam.orthographicSize = (float)orthoSize;
            cam.transform.position += new Vector3(0, (float)(-yShift), 0); // note that camera position is changed here
        }

    }


    public static bool IsLargerThanPixelPerfect()
    {
        // Uses whichever camera FindObjectOfType returns first.
        Camera camera = UnityEngine.Object.FindObjectOfType(typeof(Camera)) as Camera;
        return camera.pixelHeight > DEFAULT_HEIGHT && camera.pixelWidth > DEFAULT_WIDTH;

    }
}
