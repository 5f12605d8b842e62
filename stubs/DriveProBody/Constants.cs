// Stand-in for the DriveProBody camera library (see DPBClass.cs): model code -> product name.
// The program switches on both: model codes in the settings and recording-time tables, product
// names for the card image and the backup source folders (<storage>\DPB10, DPB20, ... DPB70).
using System.Collections.Generic;

namespace DriveProBody
{
    public static class Constants
    {
        public static readonly Dictionary<string, string> dicProductName = new Dictionary<string, string>
        {
            { "DPB10", "DPB10A" },
            { "DPB10B", "DPB10B" },
            { "DB5012", "DPB10C" },
            { "DB5013", "DPB10D" },
            { "DB5014", "DPB10D" },
            { "DPB20", "DPB20A" },
            { "DPB52", "DPB52A" },
            { "DPB30A", "DPB30A" },
            { "DB5031", "DPB30A" },
            { "DB5032", "DPB30A" },
            { "DB5033", "DPB40A" },
            { "DB5034", "DPB40A" },
            { "DPB60A", "DPB60A" },
            { "DB5051", "DPB60A" },
            { "DB5052", "DPB60A" },
            { "DB5060", "DPB60A" },
            { "DB5070", "DPB70A" },
            { "DB5071", "DPB70A" },
        };
    }
}
