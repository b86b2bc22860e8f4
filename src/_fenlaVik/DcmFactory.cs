/*
 * Declares creation points for the data sets, sequences, associations and private blocks used by
 * this code, each returned through an interface. A concrete subclass supplies every
 * implementation, so callers can build objects without depending on concrete types.
 */
using _fenlaVik.Interfaces;
using _fenlaVik.VRs;
using _fenlaVik.AbstarctionFW.Interfaces;

namespace _fenlaVik
{
    public abstract class DcmFactory
    {
        public abstract IDcmDataSet NewDcmDataSet();
        /// <summary>
        /// Pixel data is included by default; callers pass false to skip it.
        /// </summary>
        public abstract IDcmDataSet NewDcmDataSet(string FileName, bool readPixelData = true);
        public abstract IDcmDataSet NewDcmDataSet(string FileName, Keyword TagToStopAt);
        public abstract IDcmDataSet NewDcmDataSet(WSITransferSyntaxes TransferSyntax);
        public abstract IDcmSequence NewDcmSequence(Keyword tag);
        public abstract IDcmHugeSequence NewDcmHugeSequence(ItemGetterCallbackType MetaFrameGetter, Keyword tag);
        public abstract IDcmHugeSequence NewDcmHugeSequence(DataGetterCallbackType MetaDataGetter, Keyword tag);
        public abstract IDcmAssociation NewDcmAssociation();
        public abstract IDcmPrivateBlock NewDcmPrivateBlock(string PrivateIdentificationCode, int Group, byte ForcedBlockCode);
        public abstract IDcmPrivateBlock NewDcmPrivateBlock(string Creator, int Group, IDcmDataSet ContainingDataset, bool IsMandatory = true);
        public abstract IDcmPrivateBlock NewDcmPrivateBlock(string Creator, int Group);
        public abstract string GetDICOMAPISoftwareVersion();
        public abstract IDcmUtilities Utilities { get; }
    }
}
