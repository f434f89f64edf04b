// Stand-in for WiimoteApi (a Wii Remote driver over Bluetooth HID): this machine has no remote, so
// none is found; a host or test may add a Wiimote to WiimoteManager.Wiimotes and set its readings.
using System.Collections.Generic;

namespace WiimoteApi
{
    public enum InputDataType { REPORT_BUTTONS_EXT8 }
    public enum IRDataType { BASIC }
    public enum ExtensionController { NONE, NUNCHUCK }

    public static class WiimoteManager
    {
        /// <summary>The connected remotes.</summary>
        public static List<Wiimote> Wiimotes = new List<Wiimote>();

        /// <summary>Looks for new remotes; there is no Bluetooth remote here, so none is added.</summary>
        public static bool FindWiimotes() => false;

        public static bool HasWiimote() => Wiimotes.Count > 0;

        /// <summary>Disconnects the remote.</summary>
        public static void Cleanup(Wiimote remote) => Wiimotes.Remove(remote);
    }

    public class Wiimote
    {
        public ExtensionController current_ext = ExtensionController.NONE;
        public NunchuckData Nunchuck = new NunchuckData();
        public IRData Ir = new IRData();
        public ButtonData Button = new ButtonData();
        /// <summary>The four player LEDs, as last sent.</summary>
        public bool[] Leds = new bool[4];
        /// <summary>Report mode and IR camera setup as last sent; null until sent.</summary>
        public InputDataType? ReportMode;
        public IRDataType? IrMode;

        public void SendPlayerLED(bool led1, bool led2, bool led3, bool led4) => Leds = new[] { led1, led2, led3, led4 };
        public void SendDataReportMode(InputDataType mode) => ReportMode = mode;
        public void SetupIRCamera(IRDataType type) => IrMode = type;

        /// <summary>Reads one pending report; the readings are the fields a host sets, so none is pending.</summary>
        public int ReadWiimoteData() => 0;
    }

    public class NunchuckData
    {
        /// <summary>Stick bytes, 128 at rest (0..255 per axis).</summary>
        public int[] stick = { 128, 128 };
    }

    public class IRData
    {
        /// <summary>Where the remote points, 0..1 of the screen; -1 when the IR dots are lost.</summary>
        public float[] pointing = { -1f, -1f };

        public float[] GetPointingPosition() => new[] { pointing[0], pointing[1] };
    }

    public class ButtonData
    {
        public bool a, b, d_left, d_right, d_up;
    }
}
