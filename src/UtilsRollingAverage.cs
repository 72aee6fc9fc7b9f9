using UnityEngine;

/// <summary>
/// Rolling averages of the last few samples.
/// </summary>
public class UtilsRollingAverage
{
	/// <summary>
	/// Averages the last numSamples values added, leaving out the ignoreNewest most recent ones (a
	/// drag's last samples, taken as the finger lifts, are the least steady).
	/// </summary>
	public class RAVector3
	{
		Vector3[] samples;
		int ignoreNewest;
		int next;

		public RAVector3(int numSamples, int ignoreNewest)
		{
			samples = new Vector3[numSamples + ignoreNewest];
			this.ignoreNewest = ignoreNewest;
		}

		public void Start(Vector3 value)
		{
			for (int i = 0; i < samples.Length; i++)
			{
				samples[i] = value;
			}
			next = 0;
		}

		public void Add(Vector3 value)
		{
			samples[next] = value;
			next = (next + 1) % samples.Length;
		}

		public Vector3 Average
		{
			get
			{
				// next is the oldest sample; the newest ignoreNewest ones come last.
				int count = samples.Length - ignoreNewest;
				Vector3 sum = Vector3.zero;
				for (int i = 0; i < count; i++)
				{
					sum += samples[(next + i) % samples.Length];
				}
				return sum / count;
			}
		}
	}
}
