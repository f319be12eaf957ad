/*
 * Declares a record whose values are read and written by member name.
 */
using System;

namespace Utils
{
    public interface IRecord
    {
        object get(String member);
        void set(String member, Object value);

        String[] keys();
    }
}
