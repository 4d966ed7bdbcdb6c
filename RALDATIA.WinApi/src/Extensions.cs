/*
 * Extension methods that read a Process's Id without letting a null process or a thrown exception
 * escape, then compare it to a given ID; any failure gives false.
 */
using System.Diagnostics;

namespace RALDATIA.WINAPI;

public static class Extensions
{
    public static bool TryRetrieveId(this Process process, out int id)
    {
        id = default;

        if (process == null)
            return false;

        try
        {
            id = process.Id;
        }
        catch
        {
            return false;
        }

        return true;
    }

    public static bool HasId(this Process process, int id)
    {
        return process.TryRetrieveId(out var retrievedId)
               && retrievedId == id;
    }

    public static bool HasId(this Process process, uint id)
        => process.HasId((int)id);
}
