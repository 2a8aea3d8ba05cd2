namespace elensCom
{
	/// <summary>
	/// One tracing as received from the tracer. Shape and ZData are radii in mm, one per line with
	/// two decimals, point 0 at 12 o'clock and counter-clockwise seen from the front (see elensCom);
	/// both are "" for a side that was not traced. Nothing in a Job is null.
	/// </summary>
	public class Job
	{
		public string JobNumber = "";
		public JobSide Right = new JobSide();
		public JobSide Left = new JobSide();
		public JobOMA OMA = new JobOMA();
	}

	public class JobSide
	{
		public TracerData Tracer = new TracerData();
	}

	public class TracerData
	{
		public string Shape = "";
		public string ZData = "";
		public decimal DistanceBetweenLenses;
	}

	public class JobOMA
	{
		/// <summary>The records of the tracing as they were received.</summary>
		public string OMAOriginalData = "";
	}
}
