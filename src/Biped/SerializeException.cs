/*
 * Parameterless exception type that adds no fields or message of its own to Exception.
 */
using System;

namespace Biped
{
    // 序列化反序列化异常
    public class SerializeException : Exception
    {
        public SerializeException()
        {
        }
    }
}
