namespace Dalbevo.Base.Statics
{
    /// <summary>
    /// The way the app is entered; NoWay is the normal start.
    /// </summary>
    public enum StartupType
    {
        NoWay,
        JoinAlbumWay,
        AccountLink,
        UploadEntryWay,
        AlbumWay,
        RequestsWay,
        ImageReview,
        UploadsWay,
        AgentReviewWay
    }
}
