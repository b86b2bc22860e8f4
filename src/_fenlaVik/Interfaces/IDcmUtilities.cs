using _fenlaVik.AbstarctionFW.Interfaces;

namespace _fenlaVik.Interfaces
{
    /// <summary>
    /// Helpers of the DICOM library behind a <see cref="_fenlaVik.DcmFactory"/>.
    /// </summary>
    public interface IDcmUtilities
    {
    }

    /// <summary>
    /// Gets the whole item at the given index of a huge sequence.
    /// </summary>
    public delegate IDcmDataSet ItemGetterCallbackType(int itemIndex);

    /// <summary>
    /// Gets the raw data of the item at the given index of a huge sequence.
    /// </summary>
    public delegate byte[] DataGetterCallbackType(int itemIndex);
}
