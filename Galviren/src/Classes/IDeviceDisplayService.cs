/*
 * Two-line display service: text, demo, clear, a readiness check and initialization, and it is
 * disposable.
 */
using System;

namespace Galviren.Classes
{
    public interface IDeviceDisplayService: IDisposable
    {
        void DisplayText(string line1, string line2);

        void DisplayDemo();

        void DisplayClear();

        bool IsReady();

        void InitDisplay();
    }
}
