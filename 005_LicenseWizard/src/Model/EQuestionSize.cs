/*
 * Question sizes whose underlying values equal the size: 8, 16, 32, 64.
 */
namespace LicenseWizard.Model
{
    public enum EQuestionSize
    {
        eQS8 = 8,
        eQS16 = 16,
        eQS32 = 32,
        eQS64 = 64
    }
}
