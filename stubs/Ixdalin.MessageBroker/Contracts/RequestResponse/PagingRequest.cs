// Stand-in for the maker's Ixdalin.MessageBroker library: the page a request asks for.
namespace Ixdalin.MessageBroker.Contracts.RequestResponse
{
    public class PagingRequest
    {
        public PagingRequest()
        {
        }

        public PagingRequest(string continuationToken, int pageSize)
        {
            ContinuationToken = continuationToken;
            PageSize = pageSize;
        }

        public string ContinuationToken { get; set; }

        public int PageSize { get; set; }
    }
}
