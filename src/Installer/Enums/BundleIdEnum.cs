/*
 * Bundle id; its name is posted as bundle_id with every form.
 */
namespace Installer.Enums
{
    public enum BundleIdEnum
    {
        LuminarAI
    }
}
