/*
 * Orders exception handlers so that a handler for a derived type sorts before one for its base
 * type, letting RunAsync reach the most specific match first; for example, HttpRequestException
 * sorts before Exception. Two handlers for the same type are rejected.
 */
using System;
using System.Collections.Generic;

namespace Discovery.BusinessLogic.Services;

public class ExceptionHandlerComparer : IComparer<ExceptionHandler>
{
    public int Compare(ExceptionHandler x, ExceptionHandler y)
    {
        if (x.ExceptionType == y.ExceptionType)
        {
            throw new InvalidOperationException("Un conflit a été détecté entre deux 'ExceptionHandler'. Les types d'exceptions fourni doivent être différents.");
        }

        // x is assignable from y
        if (x.ExceptionType.IsAssignableFrom(y.ExceptionType))
        {
            return 1;
        }

        // y is assignable from x
        if (y.ExceptionType.IsAssignableFrom(x.ExceptionType))
        {
            return -1;
        }

        // Types unrelated by inheritance compare as equal, which leaves their relative order to
        // the sort.
        return 0;
    }
}
