// Stands in for the AudioDjStudio control (a commercial Windows audio player), which the voice
// client uses only as the master of the sound system: it opens the players on an output device
// and sets their volume. Here every output device is the null output of the AudioSoundEditor
// stand-in, so the control keeps the settings and plays nothing itself.
using System;
using System.Windows.Forms;

namespace AudioDjStudio
{
    public class AudioDjStudio : UserControl
    {
        private short[] playerVolumes = new short[0];
        private short outputDevice;

        public void InitSoundSystem(short players, short outputDevice, int reserved1, int reserved2, int reserved3)
        {
            playerVolumes = new short[players];
            this.outputDevice = outputDevice;
        }

        public void SetPlayerVolume(short player, short volume)
        {
            if (player >= 0 && player < playerVolumes.Length)
            {
                playerVolumes[player] = volume;
            }
        }
    }
}
