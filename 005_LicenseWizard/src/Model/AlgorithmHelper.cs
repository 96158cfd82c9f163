/*
 * Extension methods giving each algorithm type its question sizes: eAES128 defaults to eQS16 and
 * permits eQS16, eQS32 and eQS64, while every other type defaults to eQS8 and also permits eQS8.
 * Both lists are static arrays shared by all callers.
 */
using System.Collections.Generic;

namespace LicenseWizard.Model
{
    static class AlgorithmHelper
    {
        private static readonly IEnumerable<EQuestionSize> _questionGSII64 = new [] { EQuestionSize.eQS8, EQuestionSize.eQS16, EQuestionSize.eQS32, EQuestionSize.eQS64};
        private static readonly IEnumerable<EQuestionSize> _questionAES128 = new [] { EQuestionSize.eQS16, EQuestionSize.eQS32, EQuestionSize.eQS64 };

        public static EQuestionSize DefaultQuestionSize(this EAlgorithmType eAlgType)
        {
            return EAlgorithmType.eAES128 == eAlgType ? EQuestionSize.eQS16 : EQuestionSize.eQS8;
        }

        public static IEnumerable<EQuestionSize> PermittedQuestionSizes(this EAlgorithmType eAlgType)
        {
            return EAlgorithmType.eAES128 == eAlgType ? _questionAES128 : _questionGSII64;
        }
    }
}
