/*
 * The program's embedded resources.
 */
using System.IO;

namespace CaiShen.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// 新一期提示音 (tip.wav, a short silent placeholder)
        /// </summary>
        internal static Stream tip
        {
            get { return typeof(Resources).Assembly.GetManifestResourceStream("CaiShen.Properties.tip.wav"); }
        }
    }
}
