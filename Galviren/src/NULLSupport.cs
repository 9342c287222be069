/*
 * Option-style helpers that branch on whether a value is null, all built on the two-callback
 * Match.
 */
namespace Galviren;

/// <summary>
/// Expressions and Null and Extensions
/// </summary>
public static class NULLSupport
{
    #region Match
    public static R Match<T,R>(this T obj, Func<T,R> ifSome, Func<R> ifNone)
    {
        // For a non-nullable value type this test is never true, so ifSome always runs.
        if(obj==null)
            return ifNone();
        return ifSome(obj);
    }
    public static void Match<T>(this T obj, Action<T> ifSome, Action ifNone)
    {
        Match(obj, _ =>
        {
            ifSome(obj);
            // The true results are placeholders that let the action form reuse the function form.
            return true;
        }, () =>
        {
            ifNone();
            return true;
        });
    }
    public static void IfNone<T>(this T? obj,  Action ifNone)
    {
        Match(obj,  _ => { }, ifNone);
    }
    public static  T? IfNone<T>(this T? obj,  Func<T>? ifNone)
    {
        return Match(obj, _=>obj, ifNone!);
    }
    public static void IfSome<T>(this T? obj,  Action<T> ifSome)
    {
        Match(obj,  ifSome,()=> { });
    }


    #endregion
}
