/*
 * Implements ILog with Info, Warn and Error methods whose bodies are empty, so every message is
 * dropped.
 */
using TORBEDOR.Licensing;

namespace TORBEDOR.License.Licensing.Data;

public class LicenseLog
    : ILog
{
    public void Info(string message)
    {
    }

    public void Warn(string message)
    {
    }

    public void Error(string message)
    {
    }
}
