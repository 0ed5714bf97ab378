/*
 * Holds paging values only; nothing here checks or derives them.
 */
namespace Priderel.PatientPortal.ServiceModels
{
    public class PagingInfo
    {
        public int ItemsPerPage { get; set; }
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
    }
}
