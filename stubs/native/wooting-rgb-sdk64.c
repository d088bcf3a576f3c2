// Stand-in for the native keyboard lighting library ControllerFXSystem loads as "wooting-rgb-sdk64"
// (no keyboard is here): a connected keyboard of 6 rows and 21 columns whose keys show the colours
// last sent by an update, all dark after a reset. wooting_stub_key and
// wooting_stub_resets let a host read them back.
static unsigned char pending[6][21][3];
static unsigned char shown[6][21][3];
static int resets;

unsigned char wooting_rgb_kbd_connected(void)
{
    return 1;
}

unsigned char wooting_rgb_rows(void)
{
    return 6;
}

unsigned char wooting_rgb_cols(void)
{
    return 21;
}

unsigned char wooting_rgb_array_set_single(unsigned char row, unsigned char column, unsigned char red, unsigned char green, unsigned char blue)
{
    if (row >= 6 || column >= 21)
    {
        return 0;
    }
    pending[row][column][0] = red;
    pending[row][column][1] = green;
    pending[row][column][2] = blue;
    return 1;
}

unsigned char wooting_rgb_array_update_keyboard(void)
{
    for (int r = 0; r < 6; r++)
    {
        for (int c = 0; c < 21; c++)
        {
            for (int k = 0; k < 3; k++)
            {
                shown[r][c][k] = pending[r][c][k];
            }
        }
    }
    return 1;
}

unsigned char wooting_rgb_reset(void)
{
    for (int r = 0; r < 6; r++)
    {
        for (int c = 0; c < 21; c++)
        {
            for (int k = 0; k < 3; k++)
            {
                pending[r][c][k] = shown[r][c][k] = 0;
            }
        }
    }
    resets++;
    return 1;
}

// Host queries: the colour a key shows as 0xRRGGBB, and the number of resets so far.
int wooting_stub_key(int row, int column)
{
    return shown[row][column][0] << 16 | shown[row][column][1] << 8 | shown[row][column][2];
}

int wooting_stub_resets(void)
{
    return resets;
}
