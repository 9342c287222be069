/*
 * Abstract base for a device reached over a USB serial port. Subclasses supply the USB identity
 * (vendor and product ids, port, serial number and whether it is valid, driver type) and whether
 * USB is used at all. The base keeps the port object in a protected field that is read through
 * UsbSerialPort. The attach and detach hooks do nothing unless overridden.
 */
using System.Diagnostics;
using Galviren.Models.Devices;
using Tools;

namespace Galviren.Comm;

/// <summary>
/// USB串口设备
/// </summary>
public abstract class DeviceUSBSerialPort
{
    /// <summary>
    /// Usb串口设备
    /// </summary>
    protected UsbSerialPort.UsbSerialPort? usbSerialPort;

    /// <inheritdoc/>
    public abstract int UsbVID
    {
        get;
    } 

    /// <inheritdoc/>
    public abstract int UsbPID
    {
        get;
    }

    /// <inheritdoc/>
    public abstract int UsbPort
    {
        get;
    }

    /// <inheritdoc/>
    public abstract bool UsbSNValid
    {
        get;
    }

    /// <inheritdoc/>
    public abstract string UsbSN
    {
        get;
    }

    /// <inheritdoc/>
    public abstract UsbDriverType UsbDriverType
    {
        get;
    }

    /// <summary>
    /// 是否使用USB通讯方式
    /// </summary>
    public abstract bool IsUseUsb
    {
        get;
    }

    /// <summary>
    /// 获取到到USB串口 
    /// </summary>
    public virtual UsbSerialPort.UsbSerialPort? UsbSerialPort
    {
        get
        {
            // The getter never returns null: with no port set it throws a MessageException with
            // error code 991. A port must therefore be assigned first, and setting null makes the
            // next read throw.
            return this.usbSerialPort ?? throw new MessageException(Galviren.Properties.Resources.UsbCommunicationNotInitialized, TraceEventType.Error) { ErrorCode = 991 };
        }

        set
        {
            this.usbSerialPort = value;
        }
    }

    /// <summary>
    /// 当设备被插入时,执行的方法
    /// </summary>
    /// <param name="device"></param>
    public virtual void UsbAttached(DeviceUSBSerialPort device)
    {
    }

    /// <summary>
    /// 当设备被卸载时,执行的方法
    /// </summary>
    /// <param name="device"></param>
    public virtual void UsbDettached(DeviceUSBSerialPort device)
    {
    }
}
