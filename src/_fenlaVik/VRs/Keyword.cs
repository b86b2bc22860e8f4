namespace _fenlaVik.VRs
{
    /// <summary>
    /// DICOM attribute keywords, as the DICOM library behind a <see cref="_fenlaVik.DcmFactory"/> names them.
    /// </summary>
    public enum Keyword
    {
    }

    /// <summary>
    /// Transfer syntaxes of whole slide images.
    /// </summary>
    public enum WSITransferSyntaxes
    {
    }
}
