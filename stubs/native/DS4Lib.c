// Stand-in for the native controller light and rumble library ControllerFXSystem loads as "DS4Lib"
// (no controller is here): two pads count as connected, and the selected one keeps the colour and
// rumble it is sent. DS4Stub_Sent lets a host read back what the device holds.
static int controller = -1;
static float sent[5]; // red, green, blue, left rumble, right rumble

void DS4_Initialize(void)
{
    controller = -1;
}

int DS4_NumControllers(void)
{
    return 2;
}

int DS4_GetController(void)
{
    return controller;
}

void DS4_SetController(int index)
{
    controller = index;
}

void DS4_SetColor(float red, float green, float blue)
{
    sent[0] = red;
    sent[1] = green;
    sent[2] = blue;
}

void DS4_SetVibration(float left, float right)
{
    sent[3] = left;
    sent[4] = right;
}

void DS4_Zero(void)
{
    for (int i = 0; i < 5; i++)
    {
        sent[i] = 0;
    }
}

// Host query: 0-2 the colour, 3-4 the rumble.
float DS4Stub_Sent(int what)
{
    return sent[what];
}
