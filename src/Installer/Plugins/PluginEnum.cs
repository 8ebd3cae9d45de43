/*
 * Flags, so Plugins can combine both; value 3 selects each.
 */
using System;

namespace Installer.Plugins
{
    [Flags]
    public enum PluginEnum
    {
        Photoshop = 1,
        Lightroom = 2
    }
}
