// Stand-in for VirtualKeyCode of the WindowsInput library: the Windows virtual-key values of the
// keys a media remote sends.
namespace WindowsInput.Native
{
    public enum VirtualKeyCode
    {
        BACK = 0x08,
        TAB = 0x09,
        RETURN = 0x0D,
        ESCAPE = 0x1B,
        SPACE = 0x20,
        LEFT = 0x25,
        UP = 0x26,
        RIGHT = 0x27,
        DOWN = 0x28,
        VOLUME_MUTE = 0xAD,
        VOLUME_DOWN = 0xAE,
        VOLUME_UP = 0xAF,
        MEDIA_NEXT_TRACK = 0xB0,
        MEDIA_PREV_TRACK = 0xB1,
        MEDIA_STOP = 0xB2,
        MEDIA_PLAY_PAUSE = 0xB3
    }
}
