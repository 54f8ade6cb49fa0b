/*
 * Gives repository agents a shared backend client and helpers for building filter expressions.
 * Both clients are static, so each is created on first use by any subclass instance and then
 * reused by every agent. Azure is marked obsolete in favour of AzureQuery.
 */
using System;
using Bitrave.Azure;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
	/// <summary>
	/// Base class for the other azure agents.
	/// </summary>
	public abstract class AgentAzureBase : IDisposable
	{
		private static AzureMobileServices azure = null;
		
		private static AzureMobileServices azureQuery = null;
		
		protected AgentAzureBase()
		{
		}
		
		public bool IsDisposed { 
			get; 
			set; 
		}
		
		[Obsolete("Use Azure Query preberable",false)]
		protected AzureMobileServices Azure {
			get {
				if (AgentAzureBase.azure == null) {
					azure = new AzureMobileServices("https://game-backend.example/", 
					                                "YOUR_APPLICATION_KEY", true );
				}
				
				return AgentAzureBase.azure;
			}
		}
		
		protected AzureMobileServices AzureQuery {
			get {
				if (AgentAzureBase.azureQuery == null) {
					azureQuery = new AzureMobileServices("https://game-backend.example/", 
					                                "YOUR_APPLICATION_KEY", true );
				}
				
				return AgentAzureBase.azureQuery;
			}
		}		
		
		public static float TIMEOUT = 5f;
		
		/// <summary>
		/// Only sets the flag; neither shared client is released, since both belong to all agents.
		/// </summary>
		public void Dispose()
		{
			if(!this.IsDisposed) {
				this.IsDisposed = true;
			}
		}
		
		protected string GetEqualExpression(string fieldName, string compareValue) 
		{	
			return  String.Format("{0} eq '{1}'", fieldName, EscapeLiteral(compareValue));
		}
		protected string GetNotEqualExpression(string fieldName, string compareValue)
		{
			return String.Format("{0} ne '{1}'", fieldName, EscapeLiteral(compareValue));
		}
		
		/// <summary>
		/// Single quotes are doubled, so a value such as it's becomes 'it''s' in the expression and
		/// cannot end the quoted literal early.
		/// </summary>
		private static string EscapeLiteral(string literal)
		{
			return literal == null ? null : literal.Replace("'", "''");
		}
	}
}
