using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Api
{
    public abstract class PaginationResponse
    {
        public int TotalResults { get; set; }
        public int Page { get; set; }
        public int Limit { get; set; }
        /// <summary>
        /// This is specifically formated to be used in LINQ, Take() statement
        /// </summary>
        protected Int32 Take { get { return Limit; } }
        /// <summary>
        /// This is specifically formated to be used in LINQ, Skip() statement
        /// </summary>
        protected Int32 Skip { get { return Page * Limit; } }
    }

    /// <summary>
    /// Contains the search string parsed as a object.
    /// </summary>
    public class SearchFilter
    {

        public SearchFilter()
        {
            Terms = new Dictionary<string, string[]>();
        }

        public string Query { get; set; }
        public string SortTerm { get; set; }
        public string SortDirection { get; set; }
        public bool IsAssending { get { return SortDirection.ToLower().StartsWith("a"); } }
        public String OriginalSearchString { get; set; }
        public bool HasTerms { get { return Terms.Keys.Count > 0; } }
        /// <summary>
        /// Contains a list of search terms.
        /// Terms are formated as search_field:value;value;...,search_field:value;value;...
        /// Terms are delimited by commas (,) and columns (:) in a K:V pattern. Values are delimited by a semicolon (;)
        /// </summary>
        public Dictionary<string, string[]> Terms { get; set; }

        public void Parse(string query, string sort, string terms, Int32 page, Int32 pagelimit)
        {
            if (!string.IsNullOrEmpty(query))
                this.OriginalSearchString += "q=" + query.Trim() + "&";
            if (!string.IsNullOrEmpty(sort))
                this.OriginalSearchString += "sort=" + sort.Trim() + "&";
            if (!string.IsNullOrEmpty(terms))
                this.OriginalSearchString += "terms=" + terms.Trim() + "&";
            this.OriginalSearchString += $"page={page}&";
            this.OriginalSearchString += $"limit={pagelimit}";

            Query = query;
            SortTerm = "CreateTimestamp";
            SortDirection = "asc";
            if (!string.IsNullOrEmpty(sort))
            {
                var arr = sort.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length == 2)
                {
                    SortTerm = arr[0].Trim();
                    SortDirection = arr[1].Trim().ToLower(); // Note: LINQ does not take lower/upper case, so the System.Linq.Dynamic.Extensions is used. (Extensions only work with specific keywords)
                }
            }

            if (!string.IsNullOrEmpty(terms))
            {
                foreach (var item in terms.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var kva = item.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    if (kva.Length == 2)
                    {
                        var key = kva[0].Trim();
                        if (!Terms.ContainsKey(key))
                        {
                            Terms.Add(key, kva[1].Split(';').Select((x) => { return x.Trim(); }).ToArray());
                        }
                    }
                }
            }
        }
        public static SearchFilter Generate(string query, string sort, string terms, int page, int limit)
        {
            var s = new SearchFilter();
            s.Parse(query, sort, terms, page, limit);
            return s;
        }
    }

    public class SearchResult<T> : PaginationResponse
    {
        /// <summary>
        /// Contains search filters that were used to generate page results.
        /// </summary>
        public SearchFilter Filters { get; set; }
        private readonly List<T> _results;
        public SearchResult()
        {
            this._results = new List<T>();
        }
        public SearchResult(SearchFilter filter, Int32 page, Int32 limit)
            : this()
        {
            this.Filters = filter;
            this.Page = page;
            this.Limit = limit;
        }
        public IEnumerable<T> Results { get { return _results.AsEnumerable(); } }
        public virtual void Add(T entity)
        {
            this._results.Add(entity);
        }
        public virtual void AddBatch(IEnumerable<T> entity)
        {
            this._results.AddRange(entity);
        }
    }
}
