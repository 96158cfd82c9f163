/*
 * Login modes, numbered 0 to 2 in declaration order.
 */
namespace LicenseWizard.Model.Option
{
    public enum ELoginMode
    {
        eWorkstations,
        eHandles,
        eProcesses
    }
}
