/*
 * Read-only wrapper around the array of result elements produced by one random choice.
 */
using System;

namespace CALVAREN.RandomChoice.Data
{
    public class RandomChoiceResult<TObjectData> where TObjectData : IRandomChoiceResultElement
    {
        private readonly TObjectData[] _result;

        public TObjectData[] Result
        {
            get { return _result; }
        }

        public int Count
        {
            // A null array counts as zero results.
            get { return _result?.Length ?? 0; }
        }

        public RandomChoiceResult(TObjectData[] result)
        {
            _result = result;
        }

        public override int GetHashCode()
        {
            // Element hashes are added in array order, so the same elements in a different order
            // usually hash differently.
            var hash = new HashCode();
            for (int i = 0; i < _result.Length; i++)
            {
                hash.Add(_result[i]);
            }

            return hash.ToHashCode();
        }
    }
}
