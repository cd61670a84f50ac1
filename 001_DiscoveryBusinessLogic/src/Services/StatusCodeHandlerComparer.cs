/*
 * Orders status code handlers for RunAsync's first-match search. Handlers with a specific
 * StatusCode come first, in ascending order, then category-only handlers, with a narrower category
 * before a wider one that overlaps it. int.MinValue marks a conflict internally, since CompareTo
 * never returns it. A conflict throws InvalidOperationException for two handlers with the same
 * code or, when neither sets a code, the same category.
 */
using System;
using System.Collections.Generic;

namespace Discovery.BusinessLogic.Services;

public class StatusCodeHandlerComparer : IComparer<StatusCodeHandler>
{
    public int Compare(StatusCodeHandler x, StatusCodeHandler y)
    {
        int result = CompareStatusCode(x.StatusCode, y.StatusCode);

        if (result == int.MinValue)
        {
            throw new InvalidOperationException("Un conflit a été detecté entre deux 'StatusCodeHandler', les StatusCodes fourni sont les mêmes");
        }

        if (result != 0)
        {
            return result;
        }

        result = CompareStatusCodeCategory(x.StatusCodeCategory, y.StatusCodeCategory);

        if (result == int.MinValue)
        {
            throw new InvalidOperationException("Un conflit a été detecté entre deux 'StatusCodeHandler', les StatusCodeCategories fourni sont les mêmes");
        }

        return result;
    }

    private static int CompareStatusCode(int x, int y)
    {
        // For equal codes, both non-zero is a conflict; both zero means neither sets a code, so
        // returning 0 passes the decision to the categories.
        if (x == y)
        {
            if (x != default && y != default)
            {
                return int.MinValue;
            }

            return 0;
        }

        if (x != default && y != default)
        {
            return x.CompareTo(y);
        }

        // Only one handler sets a code, and that one sorts first; for example, 503 against a
        // category handler gives -1.
        if (x != default)
        {
            return -1;
        }

        return 1;
    }

    private static int CompareStatusCodeCategory(StatusCodeCategories x, StatusCodeCategories y)
    {
        if (x == y)
        {
            return int.MinValue;
        }

        // if x has at last one flag in y 
        if ((x & y) != 0)
        {
            // Fewer set flags sorts first: Code400 against Code400|Code500 counts 1 against 2 and
            // returns -1.
            int nbXHeavyWeightBits = CountStatusCodeCategoryHeavyWeightBits(x);
            int nbYHeavyWeightBits = CountStatusCodeCategoryHeavyWeightBits(y);

            if (nbXHeavyWeightBits <= nbYHeavyWeightBits)
            {
                return -1;
            }

            return 1;
        }

        // Disjoint sets. None sorts last; otherwise ordered by value.
        if (x is StatusCodeCategories.None)
        {
            return 1;
        }

        if (y is StatusCodeCategories.None)
        {
            return -1;
        }

        return ((int)x).CompareTo((int)y);
    }

    /// <summary>
    /// Counts the set bits across all 32 bits of the value.
    /// </summary>
    private static int CountStatusCodeCategoryHeavyWeightBits(StatusCodeCategories flag)
    {
        int value = (int)flag;
        int bit = 1;
        int count = 0;

        for (int i = 0; i < 32; i++)
        {
            if ((value & bit) != 0)
            {
                count++;
            }
            bit <<= 1;
        }

        return count;
    }
}
