namespace Priderel.PatientPortal.ServiceModels.Leaflets
{
    public enum LeafletAccessedModelType
    {
        /// <summary>
        /// 0 is kept as the default so an unset value is never taken for Create.
        /// </summary>
        NotSet = 0, // not used by any service
        Create = 1, // aka added
        Update = 2, // aka updated
    }
}
