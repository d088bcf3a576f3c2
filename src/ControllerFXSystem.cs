using System.Runtime.InteropServices;
using UnityEngine;
using System.Threading;

//Incredible controller light, vibration, and rgb library
public class ControllerFXSystem : MonoBehaviour
{
    //Having a thread run this and adding delays in-between should make it so that game lag doesn't interfere with it
    //Shared on both the main thread and the thread thread
    private ControllerFXThreadData cfxtd;

    //I believe I would rather use the name "thread thread" so I don't forget
    private class ControllerFXThreadData
    {
        public bool shouldTerminate = false;
        public float red;
        public float green;
        public float blue;
        public float left;
        public float right;
    }

    private static ControllerFXSystem instance;
    public bool enableWooting; //allow wooting RGB fx, maybe move this to logic
    public float vibrationPower; //Multiplier for controller vibration, maybe move this to logic
    
    void Start()
    {
        instance = this;
        DS4_Initialize();
        int controllerIndex = PlayerPrefs.GetInt("DS4ControllerIndex", -1);
        if(controllerIndex < -1 || controllerIndex >= DS4_NumControllers())
        {
            //Index is out of range, so just set
            controllerIndex = -1;
        }
        DS4_SetController(controllerIndex);
        vibrationPower = PlayerPrefs.GetFloat("VibrationPower", 0f);
        enableWooting = PlayerPrefs.GetInt("EnableWooting", 0) == 1;

        //Create a new thread running the ControllerFXThread method
        Thread thread = new Thread(ControllerFXThread);
        //Set the actual shared thread data
        cfxtd = new ControllerFXThreadData();
        //Start the thread with the thread data
        thread.Start(cfxtd);
    }

    private void OnApplicationQuit()
    {
        //Reset the controller (make it zero)
        DS4_Zero();
        //Terminate the thread
        cfxtd.shouldTerminate = true;
    }

    private void OnDestroy()
    {
        //A scene change destroys this system: its thread must not go on sending stale light and rumble
        if (cfxtd != null)
        {
            cfxtd.shouldTerminate = true;
        }
    }

    //Threadedly execute controller output
    void ControllerFXThread(object data)
    {
        ControllerFXThreadData cfxtd = (ControllerFXThreadData)data;
        while (!cfxtd.shouldTerminate)
        {
            if (enableWooting)
            {
                //Get row and column count
                int rows = wooting_rgb_rows();
                int cols = wooting_rgb_cols();
                //Set all the colors! Casting gets the byte values
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        wooting_rgb_array_set_single((byte)i, (byte)j, (byte)(255 * cfxtd.red), (byte)(255 * cfxtd.green), (byte)(255 * cfxtd.blue));
                    }
                }
                wooting_rgb_array_update_keyboard();
            }
            DS4_SetColor(cfxtd.red, cfxtd.green, cfxtd.blue);
            DS4_SetVibration(cfxtd.left, cfxtd.right);
            Thread.Sleep(100); //Sleep for 100ms because I'm not sure how the cost of this thread is
        }
        //The last word to the pad is a zero, so a pass under way when the game quit sends no old colour or rumble after it
        DS4_Zero();
        wooting_rgb_reset();
    }

    /*
     DS4 library wrappers that set up an preset rumble, make sure you SetController with your DS4 controller index.
     No other code should use the DS4 library! Feel free to extend my encapsulation methodology in this or another class to prevent more Unity native code usage
     */

    [DllImport("DS4Lib")]
    private static extern void DS4_Initialize();

    [DllImport("DS4Lib")]
    private static extern int DS4_NumControllers();

    [DllImport("DS4Lib")]
    private static extern int DS4_GetController();
    [DllImport("DS4Lib")]
    private static extern void DS4_SetController(int index);

    [DllImport("DS4Lib")]
    private static extern void DS4_SetColor(float red, float green, float blue);

    [DllImport("DS4Lib")]
    private static extern void DS4_SetVibration(float left, float right);

    [DllImport("DS4Lib")]
    private static extern void DS4_Zero();

    //Public methods
    public static void SetControllerColor(Color color)
    {
        instance.cfxtd.red = color.r;
        instance.cfxtd.green = color.g;
        instance.cfxtd.blue = color.b;
    }

    public static void SetControllerVibration(float left, float right)
    {
        instance.cfxtd.left = left * instance.vibrationPower;
        instance.cfxtd.right = right * instance.vibrationPower;
    }

    public static int NumControllers()
    {
        return DS4_NumControllers();
    }

    public static int GetController()
    {
        return DS4_GetController();
    }

    public static void SetController(int controllerIndex)
    {
        DS4_SetController(controllerIndex);
        PlayerPrefs.SetInt("DS4ControllerIndex", controllerIndex);
        PlayerPrefs.Save();
    }

    //Call SetController first to set the controller index, or else this will not work! This applies to calls to SetControllerColor and SetControllerVibration as well!
    public void SaveControllerFXSettings()
    {
        PlayerPrefs.SetInt("DS4ControllerIndex", DS4_GetController());
        PlayerPrefs.SetFloat("VibrationPower", instance.vibrationPower);
        PlayerPrefs.SetInt("EnableWooting", enableWooting ? 1 : 0);
        PlayerPrefs.Save();
    }

    /*
     Wooting SDK Wrappers for the same events in bulk; we don't gather data to run the actual reactive keyboard algorithm (just do flashes in unity)
     */

    [DllImport("wooting-rgb-sdk64")]
    private static extern byte wooting_rgb_kbd_connected();

    [DllImport("wooting-rgb-sdk64")]
    private static extern byte wooting_rgb_cols();

    [DllImport("wooting-rgb-sdk64")]
    private static extern byte wooting_rgb_rows();
    [DllImport("wooting-rgb-sdk64")]
    private static extern byte wooting_rgb_reset();

    [DllImport("wooting-rgb-sdk64")]
    private static extern byte wooting_rgb_array_set_single(byte row, byte column, byte red, byte green, byte blue);

    [DllImport("wooting-rgb-sdk64")]
    private static extern byte wooting_rgb_array_update_keyboard();
}
