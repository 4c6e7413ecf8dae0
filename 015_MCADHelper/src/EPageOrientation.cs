/*
 * Page orientation choices; PrinterDefault (-1) keeps the printer's own setting.
 */
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;

namespace MCADHelper
{
    public enum EPageOrientation
    {
        Portright = 0,
        Landscape = 1,
        PrinterDefault = -1
    }
}
