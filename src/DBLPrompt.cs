using System;

namespace MivaVan
{
	/// <summary>
	/// Asks for the distance between lenses when the tracer reported none.
	/// </summary>
	public class DBLPrompt : elensCom.Prompt
	{
		public DBLPrompt() : base("Distance between lenses (mm):", "DBL", "")
		{
		}

		public void SetDBL(string dbl)
		{
			tb_Value.Text = dbl;
		}

		public string GetDBL()
		{
			return GetResult();
		}

		/// <summary>
		/// Takes what the caller's Decimal.Parse takes: a number in the current culture.
		/// </summary>
		protected override string Check()
		{
			decimal dbl;
			if (Decimal.TryParse(GetDBL(), out dbl))
				return null;
			return "The DBL must be a number of mm, e.g. " + 18m.ToString("F2") + ":";
		}
	}
}
