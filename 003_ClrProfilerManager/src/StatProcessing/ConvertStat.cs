namespace ClrProfilerManager.StatProcessing {
	
	//enum for multiply unit
	public enum EConvertUnit { SECOND = 1, MILLISECOND = 1000, MICROSECOND = 1000000 }

	//Convert counter object into time value
	public class ConvertStat {
		/// <summary>
		/// Divides ticks by frequency, then scales by the unit, e.g. 5000 ticks at 1000 per second
		/// in MILLISECOND gives 5000.
		/// </summary>
		public static double ConvertTo(EConvertUnit unit, long countValue, long countFreq) {
			double convertValue = countValue;
			double freqValue = countFreq;
			double unitVal = (int)unit;

			// A zero frequency gives infinity or NaN, not an exception.
			double onceValue = convertValue / freqValue;

			double result = onceValue * unitVal;

			return result;
		}
	}
}
