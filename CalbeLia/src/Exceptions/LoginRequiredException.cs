/*
 * Exception type with no members of its own, caught by its type alone.
 */
using System;

namespace CalbeLia.Exceptions
{
    public class LoginRequiredException : Exception
    {
    }
}
