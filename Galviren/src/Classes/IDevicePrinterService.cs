/*
 * Printer service exposing serial number, model, an integer status, raw byte output from an array
 * or List<byte>, readiness, setup and drawer opening.
 */
using System.Collections.Generic;

namespace Galviren.Classes
{
    public interface IDevicePrinterService
    {
        string SerialNo { get; }
        string Model { get; }
        int GetStatus();
        void SendData(byte[] data);
        void SendData(List<byte> data);
        bool IsReady();
        void InitSetup();
        void OpenCashDrawer();
    }
}
