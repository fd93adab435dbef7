/*
 * Declares the exception types for the FMD service: a base type and a no-certificate subtype.
 */
using System;

namespace Valsabex.Fmd.Exceptions
{
    public class FmdServiceException : Exception
    {
        public FmdServiceException() { }
    }

    public class FmdServiceNoCertyficateException : FmdServiceException
    {
        public FmdServiceNoCertyficateException() { }
    }
}
