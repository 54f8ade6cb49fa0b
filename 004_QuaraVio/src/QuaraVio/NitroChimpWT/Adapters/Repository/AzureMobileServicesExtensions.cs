namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
	public static class AzureMobileServicesExtensions
	{
	    /// <summary>
	    /// Extension method to add $top query option to the query
	    /// </summary>
	    /// <param name="query">base query</param>
	    /// <param name="value">count of records to take</param>
	    /// <returns>new query string</returns>
	    public static string Top(this string query, int value)
	    {
            // Always prepends &, so the base query must already hold "?" or a first option. For
            // example, "?$filter=x" with 5 gives "?$filter=x&$top=5".
            return string.Format("{0}&$top={1}", query, value);
	    }

        /// <summary>
        /// Extension method to add $orderby query option to the query 
        /// </summary>
        /// <param name="query">base query</param>
        /// <param name="value">property to order by descending</param>
        /// <returns>new query string</returns>
        public static string OrderbyDesc(this string query, string value)
        {
            // The value and the space before desc are inserted without URL encoding.
            return string.Format("{0}&$orderby={1} desc", query, value);
        }
        /// <summary>
        /// Extension method to add $select query option
        /// </summary>
        /// <param name="query">base query</param>
        /// <param name="value">list of properties to choose for display</param>
        /// <returns>new query string</returns>
        public static string Select(this string query, string value)
	    {
            return string.Format("{0}&$select={1}", query, value);
	    }
	}
}
