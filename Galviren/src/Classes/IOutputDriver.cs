/*
 * Base driver contract: a port-open flag, a device test, a port identity check on port change
 * arguments, initialization and disposal, plus ChangeState and ShowProgress events;
 * ShowProgressEventHandler carries one Int32 progress value.
 */
using System;
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public delegate void ShowProgressEventHandler(Int32 progress);

    [ComVisible(false)]
    public interface IOutputDriver: IDisposable
    {
        bool PortOpen { get; set; }

        bool TestDevice(Int32 situation = 0);

        bool CheckPortIdentity(PortChangeEventArgs e);

        /// <summary>
        /// Redeclares IDisposable.Dispose, so one public Dispose method on an implementing class
        /// satisfies both.
        /// </summary>
        void Dispose();

        void InitDriver();

        event DeviceState4.ChangeStateHandler ChangeState;

        event ShowProgressEventHandler ShowProgress;
    }
}
