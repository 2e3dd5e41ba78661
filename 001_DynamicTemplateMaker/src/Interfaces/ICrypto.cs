/*
 * Declares a contract that builds a checksum string from two string inputs.
 */
using System;
namespace DynamicTemplateMaker.Interfaces
{
    public interface ICrypto
    {
        string CreateChecksum(String packageName, String purshaseTime);
    }
}
