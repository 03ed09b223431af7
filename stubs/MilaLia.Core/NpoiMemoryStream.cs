// Stand-in for the MilaLia.Core library, which no registry serves: only the stream that
// PretyXLS2007.AsStream uses.
using System.IO;

namespace MilaLia.Core
{
    /// <summary>
    /// A MemoryStream whose Close does nothing while AllowClose is false, so it stays open after
    /// a writer closes it.
    /// </summary>
    public class NpoiMemoryStream : MemoryStream
    {
        public bool AllowClose { get; set; } = true;

        public override void Close()
        {
            if (AllowClose)
                base.Close();
        }
    }
}
