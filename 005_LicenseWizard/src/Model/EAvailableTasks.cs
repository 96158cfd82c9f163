/*
 * Lists the wizard tasks, numbered 0 to 4 in declaration order.
 */
namespace LicenseWizard.Model
{
    public enum EAvailableTasks
    {
        eOverProtect,
        eReplication,
        eUpdate,
        eCreateCopy,
        eOpenEdit
    }
}
