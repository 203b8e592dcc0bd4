using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps keys in [0, 1] to values through a precomputed table of 1024 entries. AddPair calls must
/// come before Calculate.
/// </summary>
public class SimpleLookupTable
{
	public enum InterpolationMethod
	{
		LINEAR = 0
	};

	private const int TABLE_SIZE = 1024;

	private SortedDictionary<float, float> m_pairs = new SortedDictionary<float, float>();
	private float[] m_lookupTable = new float[TABLE_SIZE];


	public void AddPair(float key, float val)
	{
		 if (key < 0.0f || key > 1.0f)
		 {
			  Debug.Log("SimpleLookupTable::AddPair(key, val) - key must greater than 0.0 and less than 1.0f\n");
			  return;
		 }

		 // For a duplicate key, the first value is kept.
		 if (m_pairs.ContainsKey(key) == false)
		 {
			 m_pairs[key] = val;
		 }
	}

	/// <summary>
	/// The endpoints 0 and 1 are added with value 0 only when the caller has not supplied them.
	/// </summary>
	public void Calculate(InterpolationMethod mode)
	{
		// Add a 0 entry for key = 0.0f
		AddPair(0.0f, 0.0f);
		
		// Add a 0 entry for key = 1.0f
		AddPair(1.0f, 0.0f);


		// Iterate over pairs of user entries
		SortedDictionary<float, float>.Enumerator iter = m_pairs.GetEnumerator();
		iter.MoveNext();
		KeyValuePair<float, float> pair1 = iter.Current;

		int lastFilledIndex = -1;
		for (; iter.MoveNext(); )
		{
			KeyValuePair<float, float> pair2 = iter.Current;

			// For example, key 0.5 gives index 512. Key 1.0 gives 1024, which lies past the table,
			// so only the interpolated cells up to 1023 are written.
			int destPairKey = (int) (pair2.Key * TABLE_SIZE);

			// Fill up the hole between the lastKey and pair2.at(0)
			while (++lastFilledIndex < destPairKey)
			{
				 // y1 + (y2-y1)/(x2-x1)*(x-x1)
				 m_lookupTable[lastFilledIndex] = pair1.Value + 
					(pair2.Value - pair1.Value) / 
					(pair2.Key - pair1.Key) *
					(lastFilledIndex / ((float)TABLE_SIZE) - pair1.Key);
			}

			// Fill up with the user entry pairs
            if (destPairKey < TABLE_SIZE)
			{
				 m_lookupTable[destPairKey] = pair2.Value;
			}

			pair1 = pair2;
		}
	}


	public float GetValue(float key)
	{
		 if (key < 0.0f || key > 1.0f)
		 {
			  Debug.Log("SimpleLookupTable supports only tables with keys from interval [0.0, 1.0]\n");
			  return 0.0f;
		 }

		 // For example, key 0.25 gives index 256. Key 1.0 would give 1024 and is clamped to 1023.
		 int index = (int)(key * TABLE_SIZE);
		 index = Mathf.Min(index, TABLE_SIZE - 1);
		 index = Mathf.Max(index, 0);

		 return m_lookupTable[index];
	}
}
