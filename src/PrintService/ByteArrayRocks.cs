/*
 * Extension method that finds every start index of one byte sequence inside another by testing
 * each position in turn.
 */
using System.Collections.Generic;

namespace PrintService
{
    public static class ByteArrayRocks
    {

        static readonly int[] Empty = new int[0];

        /// <summary>
        /// Matches may overlap: self {1,1,1} with candidate {1,1} gives [0, 1]. A null, empty or
        /// longer candidate returns the shared zero-length Empty array instead of throwing.
        /// </summary>
        public static int[] Locate(this byte[] self, byte[] candidate)
        {
            if (IsEmptyLocate(self, candidate))
                return Empty;

            var list = new List<int>();

            for (int i = 0; i < self.Length; i++)
            {
                if (!IsMatch(self, i, candidate))
                    continue;

                list.Add(i);
            }

            return list.Count == 0 ? Empty : list.ToArray();
        }

        static bool IsMatch(byte[] array, int position, byte[] candidate)
        {
            // Rejects a match that would run past the end of the array.
            if (candidate.Length > (array.Length - position))
                return false;

            for (int i = 0; i < candidate.Length; i++)
                if (array[position + i] != candidate[i])
                    return false;

            return true;
        }

        static bool IsEmptyLocate(byte[] array, byte[] candidate)
        {
            return array == null
                || candidate == null
                || array.Length == 0
                || candidate.Length == 0
                || candidate.Length > array.Length;
        }
    }
}
