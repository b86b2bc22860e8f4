namespace _fenlaVik.AbstarctionFW.Interfaces
{
    /// <summary>
    /// DICOM objects made by <see cref="_fenlaVik.DcmFactory"/>. A concrete factory implements them
    /// with the DICOM library behind it.
    /// </summary>
    public interface IDcmDataSet
    {
    }

    public interface IDcmSequence
    {
    }

    public interface IDcmHugeSequence
    {
    }

    public interface IDcmAssociation
    {
    }

    public interface IDcmPrivateBlock
    {
    }
}
