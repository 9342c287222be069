/*
 * Subscribes, at most once, a handler that passes each exception behind an unobserved faulted task
 * to GlobalGalviren.HandleException and then marks it observed.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Galviren;

namespace Galviren;

/// <summary>
/// Logging Unobserved Task Exceptions
/// </summary>
public class DefaultUnobserverExceptionHandler
{
       private static int initUnobservedTaskException;
    /// <summary>
    /// Registers the handler for unobserved task exceptions once.
    /// </summary>
    /// <returns>Always 0.</returns>
    public static int RegisterUnobserverExceptions()
    {
        // Exchange stores 1 and returns the old value, so only the first caller sees 0 and
        // subscribes; later calls skip the subscription but still return 0.
        if (Interlocked.Exchange(ref initUnobservedTaskException, 1) == 0)
            TaskScheduler.UnobservedTaskException +=TaskScheduler_UnobservedTaskException;
          return 0;
    }
   static void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
      
        try
        {
            foreach (var ex in e.Exception.InnerExceptions)
            {
                // When a wrapped exception carries its own inner exception, that inner one is
                // reported and the wrapper goes along as the third argument.
                if (ex.InnerException != null)
                {
                    GlobalGalviren.HandleException(ex.InnerException,false,ex);
                }
                else
                {
                    GlobalGalviren.HandleException(ex,false);
                }
            }

        }
        catch (Exception exception)
        {
          
        }
        finally
        {
            // Runs even when reporting throws, so the exception is marked observed either way.
            e?.SetObserved();
        }
    }
}
