/*
 * Runs a dongle mask operation on a worker thread driven by ThreadEngineBase. GrdUtilParams
 * carries the dongle, the mask file and an optional mask name, question number and output file,
 * and it infers the operation mode from which optional values are filled. EngineMethod dispatches
 * on that mode to the matching GrdUtilEngine call and returns the same parameters object. Progress
 * reads 0 until finalization and then 100.
 */
using System;

using LicenseWizard.Model.Option;

namespace LicenseWizard.Model.Engine.Threading
{
    /// <summary>
    /// Class to store parameters for calling the thread
    /// </summary>
    internal class GrdUtilParams
    {
        /// <summary>
        /// Enum with options
        /// </summary>
        public enum EGrdUtilMode
        {
            eWriteFirst,
            eWriteSecond,
            eUpdate
        }

        /// <summary>
        /// Constructor with dongle, File and mask num
        /// </summary>
        /// <param name="dongle"></param>
        /// <param name="maskFileRoute"></param>
        public GrdUtilParams( Dongle dongle, string maskFileRoute, string maskName = "", string numberQuestion = "", string outFileRoute = "" )
        {
            // A non-empty question number always selects eUpdate, whatever the mask name.
            // Otherwise an empty mask name gives eWriteFirst and a filled one gives eWriteSecond;
            // for example, mask name "A" with no question number gives eWriteSecond.
            if( String.IsNullOrEmpty( numberQuestion ) )
            {
                if ( String.IsNullOrEmpty( maskName ) )
                    Mode = EGrdUtilMode.eWriteFirst;

                else
                    Mode = EGrdUtilMode.eWriteSecond;
            }
            else
            {
                Mode = EGrdUtilMode.eUpdate;
            }

            Dongle = dongle;
            MaskFileRoute = maskFileRoute;
            MaskName = maskName;
            NumberQuestion = numberQuestion;
            OutFileRoute = outFileRoute;
        }

        /// <summary>
        /// Dongle
        /// </summary>
        public Dongle Dongle
        {
            get;
            private set;
        }

        /// <summary>
        /// Mask File
        /// </summary>
        public string MaskFileRoute
        {
            get;
            private set;
        }

        /// <summary>
        /// Mask Name
        /// </summary>
        public string MaskName
        {
            get;
            private set;
        }

        /// <summary>
        /// Mode. Mask only, Mask name and Question
        /// </summary>
        public EGrdUtilMode Mode
        {
            get;
            private set;
        }

        /// <summary>
        /// Question number
        /// </summary>
        public string NumberQuestion
        {
            get;
            private set;
        }

        /// <summary>
        /// Out File
        /// </summary>
        public string OutFileRoute
        {
            get;
            private set;
        }
    }

    internal class GrdUtilOperationThreadEngine : ThreadEngineBase
    {
        /// <summary>
        /// Each registered message reports progress as unfinished, which CalculatePercentage maps
        /// to 0.
        /// </summary>
        protected override void RegisteredMessageHandler( IntPtr wParam, IntPtr lParam )
        {
            ThreadProgressChanged(false);
        }

        protected override object EngineMethod( object parameters, IntPtr mainWindowHandle, uint messageNumber )
        {            
            var pParam = parameters as GrdUtilParams;
            
            // All three enum values are handled, so no default branch is reached for a valid mode.
            switch ( pParam.Mode )
            {
                case GrdUtilParams.EGrdUtilMode.eWriteFirst:
                    GrdUtilEngine.WriteMaskToDongle( pParam.MaskFileRoute, pParam.Dongle.DongleNumericID );
                    break;
                
                case GrdUtilParams.EGrdUtilMode.eWriteSecond:
                    GrdUtilEngine.WriteMaskToDongleWithDB( pParam.MaskFileRoute, pParam.Dongle.DongleNumericID, pParam.MaskName );
                    break;

                case GrdUtilParams.EGrdUtilMode.eUpdate:
                    // Only the update mode passes the question number and output file on to
                    // GrdUtilEngine.
                    GrdUtilEngine.RemoteUpdateMask( pParam.MaskFileRoute, pParam.MaskName, pParam.Dongle.DongleNumericID, pParam.NumberQuestion, pParam.OutFileRoute );
                    break;                
            }
                      
            // The input parameters object itself becomes the thread result.
            return parameters;
        }

        protected override int CalculatePercentage( bool bFinalize = false )
        {            
           // No intermediate progress is computed: the result is 0 until finalization and 100
           // after it.
           return bFinalize ? 100 : 0;
        }
    }
}
