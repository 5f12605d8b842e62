using System.Collections.Generic;

namespace DPSecureApp
{
    /// <summary>
    /// The program's own model tables beside the camera library's DriveProBody.Constants.
    /// </summary>
    public static class Constants_
    {
        /// <summary>
        /// Model -> the label a camera has from the factory: its product name. The device lists show
        /// the uuid instead of a label still at this default, so same-model cameras differ.
        /// </summary>
        public static readonly Dictionary<string, string> DefaultLabelDic = new Dictionary<string, string>(DriveProBody.Constants.dicProductName);
    }
}
