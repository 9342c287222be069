/*
 * Holds the serial settings and the protocol choice that a WeightScale reads when it opens its
 * port and weighs. The setters of Port and ReadTimeout quietly keep the old value when given
 * out-of-range input, and the DefaultValue attributes repeat the initial values.
 */
using System.ComponentModel;
using System.Reflection;
using Galviren.Comm.UsbSerialPort;

namespace Galviren.Devices.ScaleWeight;

/// <summary>
/// Settings of a weight scale on a serial port ("COM" + Port) that answers the CAS ECR protocol.
/// </summary>
public class ConfigScale : IConfigDevice
{
    private int port = 1;
    /// <summary>
    /// This is the number of milliseconds the scale may take to answer, and WeightScale sets it as
    /// the port's read timeout.
    /// </summary>
    private int readTimeout = 2000;

    [Browsable(false)]
    public string Version { get; set; } = "1.0.0.0";

    [LocalizedDisplayName(nameof(Properties.ScaleResources.ConfigScaleCommProtocol))]
    [DefaultValue(ScaleCommProtocolAndroid.CAS_DC1)]
    public ScaleCommProtocolAndroid CommProtocol { get; set; } = ScaleCommProtocolAndroid.CAS_DC1;

    [LocalizedDisplayName(nameof(Properties.ScaleResources.ConfigScale_Port))]
    [LocalizedDescription(nameof(Properties.ScaleResources.ConfigScale_PortDesc))]
    [DefaultValue(1)]
    public int Port
    {
        get => port;
        set
        {
            // Values outside 1..255 are ignored, as in the other serial devices.
            if (value >= 1 && value <= 255)
                port = value;
        }
    }

    [LocalizedDisplayName(nameof(Properties.ScaleResources.ConfigScale_Speed))]
    [DefaultValue(9600)]
    public int Speed { get; set; } = 9600;

    [LocalizedDisplayName(nameof(Properties.ScaleResources.ConfigScale_Parity))]
    [DefaultValue(Parity.None)]
    public Parity Parity { get; set; }

    [LocalizedDisplayName(nameof(Properties.ScaleResources.ConfigScale_DataBits))]
    [DefaultValue(8)]
    public int DataBits { get; set; } = 8;

    [LocalizedDisplayName(nameof(Properties.ScaleResources.ConfigScale_StopBits))]
    [DefaultValue(StopBits.One)]
    public StopBits StopBits { get; set; } = StopBits.One;

    [LocalizedDisplayName(nameof(Properties.ScaleResources.ConfigScaleTimeWaitAnsw))]
    [LocalizedDescription(nameof(Properties.ScaleResources.ConfigScaleTimeWaitAnswDesc))]
    [DefaultValue(2000)]
    public int ReadTimeout
    {
        get => readTimeout;
        set
        {
            // Anything under 200 ms, zero and negatives included, keeps the current value; for
            // example, setting 150 leaves 2000 in place.
            if (value >= 200)
                readTimeout = value;
        }
    }

    /// <summary>
    /// This device offers only the ScaleWeight operation.
    /// </summary>
    public bool IsPossible(Operation operation) => operation == Operation.ScaleWeight;

    /// <summary>
    /// Reports the entry assembly's version, not the Version property above.
    /// </summary>
    public string GetVersion() => Assembly.GetEntryAssembly().GetName().Version.ToString();

    /// <summary>
    /// Does nothing for this device.
    /// </summary>
    public void SetConfigurationMode()
    {
    }
}
