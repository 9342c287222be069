using System.Diagnostics;
using System.Globalization;
using Galviren.Comm;
using Galviren.Devices.ScaleWeight.Properties;
using static Galviren.ScaleData;

namespace Galviren.Devices.ScaleWeight;

/// <summary>
/// Weight scale on a serial line, CAS ECR protocol: ENQ is answered by ACK (NAK: not ready), then DC1 asks for the
/// weight, DC2 for total price, weight and unit price. The answer is SOH, blocks "STX data BCC ETX", EOT; the weight
/// block is STA ('S' stable, 'U' unstable), SIGN (' ', '-', 'F' overload), six characters of weight ("99.999") and
/// two of unit ("kg"); a price block is eight characters. BCC is the XOR of the block's data.
/// </summary>
public class WeightScale : IOutputDriver, IScaleWeight
{
    private const byte SOH = 0x01, STX = 0x02, ETX = 0x03, EOT = 0x04, ENQ = 0x05, ACK = 0x06, DC1 = 0x11, DC2 = 0x12, NAK = 0x15;

    private GalvirenSerialPort serialPort;

    public WeightScale(IConfigDevice config)
    {
        Config = config as ConfigScale ?? new ConfigScale();
    }

    public ConfigScale Config { get; }

    public event DeviceState4.ChangeStateHandler ChangeState;

    public event ShowProgressEventHandler ShowProgress;

    public bool TestDevice(int situation = 0) => Port().IsOpen;

    public bool CheckPortIdentity(PortChangeEventArgs e) => Config.Port == e.COMPortNo;

    public void InitDriver()
    {
    }

    public InfoDevice GetDeviceInfo() => null;

    public void Dispose()
    {
        serialPort?.ClosePort(false);
        serialPort = null;
    }

    /// <summary>
    /// Weighs once; a fault of the scale or of the line comes back as the error of the returned data.
    /// </summary>
    public ScaleData ScaleExecute(ScaleData scaleData)
    {
        scaleData ??= ScaleData.Empty;
        if (scaleData.ScaleMode != ScaleMode.Weight)
            return scaleData.Error(ScaleResources.ScaleDeviceUnknowCommand);
        if (Config.CommProtocol != ScaleCommProtocolAndroid.CAS_DC1 && Config.CommProtocol != ScaleCommProtocolAndroid.CAS_DC2)
            return scaleData.Error(ScaleResources.ScaleDeviceUnknowProtocol);
        bool withPrice = Config.CommProtocol == ScaleCommProtocolAndroid.CAS_DC2;
        var port = Port();
        try
        {
            port.DiscardInBuffer();
            Send(port, ENQ);
            int answer = port.ReadByte();
            if (answer == NAK)
                return scaleData.Error(ScaleResources.ScaleDeviceNotReady, ScaleErrorNo.NotReadyDevice);
            if (answer != ACK)
                return scaleData.Error(ScaleResources.ScaleUnknowData, ScaleErrorNo.Communication);
            Send(port, withPrice ? DC2 : DC1);
            if (port.ReadByte() != SOH)
                return scaleData.Error(ScaleResources.ScaleUnknowData, ScaleErrorNo.Communication);
            string total = withPrice ? Block(port, 8) : null;
            string weight = Block(port, 10);
            string unitPrice = withPrice ? Block(port, 8) : null;
            if (port.ReadByte() != EOT)
                throw new FormatException(ScaleResources.ScaleDeviceDataLengthError);
            if (weight[1] == 'F')
                return scaleData.Error(ScaleResources.ScaleDeviceOverweight, ScaleErrorNo.WeightError);
            if (weight[0] == 'U')
                return scaleData.Error(ScaleResources.ScaleDeviceUnstable, ScaleErrorNo.WeightError);
            if (weight[0] != 'S' || !decimal.TryParse(weight.Substring(2, 6), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value))
                return scaleData.Error(ScaleResources.ScaleDeviceUnknowWeight, ScaleErrorNo.WeightError);
            if (weight[1] == '-' || value == 0)
                return scaleData.Error(ScaleResources.ScaleDeviceZeroWeight, ScaleErrorNo.WeightError);
            if (withPrice)
                scaleData.suma = decimal.Parse(total, NumberStyles.Number, CultureInfo.InvariantCulture);
            return scaleData.Weight(value, ScaleResult.OK, weight.Substring(8, 2).Trim());
        }
        catch (TimeoutException)
        {
            return scaleData.Error(ScaleResources.ScaleDeviceCheckState, ScaleErrorNo.Communication);
        }
        catch (FormatException ex)
        {
            return scaleData.Error(ex.Message, ScaleErrorNo.Communication);
        }
    }

    private static void Send(GalvirenSerialPort port, byte b) => port.Write(new[] { b }, 0, 1);

    /// <summary>
    /// One block "STX data BCC ETX" of the given data length; its data as text.
    /// </summary>
    private static string Block(GalvirenSerialPort port, int length)
    {
        if (port.ReadByte() != STX)
            throw new FormatException(ScaleResources.ScaleDeviceDataLengthError);
        var data = port.ReadBytes(length);
        int bcc = port.ReadByte();
        if (port.ReadByte() != ETX)
            throw new FormatException(ScaleResources.ScaleDeviceDataLengthError);
        if (data.Aggregate(0, (x, b) => x ^ b) != bcc)
            throw new FormatException(ScaleResources.ScaleDeviceBCCError);
        return new string(data.Select(b => (char)b).ToArray());
    }

    private GalvirenSerialPort Port()
    {
        serialPort ??= new GalvirenSerialPort("COM" + Config.Port, Config.Speed, (System.IO.Ports.Parity)Config.Parity, Config.DataBits, (System.IO.Ports.StopBits)Config.StopBits)
        {
            ReadTimeout = Config.ReadTimeout
        };
        serialPort.OpenPort();
        return serialPort;
    }
}
