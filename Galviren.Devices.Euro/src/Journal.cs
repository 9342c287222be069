/*
 * Collects journal lines in order and joins them into one text on demand.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Galviren.Devices.Euro
{
    [ProgId("Kelp.Galviren.EuroCashRegister.Journal")]
    [Guid("C9E4B153-5ED2-3858-852C-66D946221230")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Journal : List<string>
    {
        public new void Add(string line)
        {
            base.Add(line);
        }

        public new void Clear()
        {
            base.Clear();
        }

        public string JournalText
        {
            get 
            {
                string result = "";
                foreach (string line in this)
                {
                    // Every line gets a trailing "\n", the last one included. Lines A and B give
                    // "A\nB\n", and an empty journal yields an empty string.
                    result += line + "\n";
                }
                return result;
            }
        }
    }
}
