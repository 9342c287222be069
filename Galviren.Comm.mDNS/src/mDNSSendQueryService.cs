/*
 * Repeats an action on a timer until a response is reported, the retry limit is reached, or the
 * object is disposed; a shared lock stops ticks and NotifyResponseReceived from overlapping.
 */
using System;
using System.Threading;

namespace Galviren.Comm.mDNS
{
  public class mDNSSendQueryService : IDisposable
  {
    private Timer _timer;
    private volatile bool _responseReceived = false;
    private volatile bool _callInProgress = false;
    private readonly Action _action;
    private readonly TimeSpan _interval;
    private readonly TimeSpan _startDelay;
    private readonly int _maxRetryCount;
    private int _retryCount;
    private readonly object _lock = new object();

    public mDNSSendQueryService(Action action, TimeSpan interval, TimeSpan startDelay, int maxRetryCount = 5)
    {
      _action = action;
      _interval = interval;
      _maxRetryCount = maxRetryCount;
      _startDelay = startDelay;
    }

    public void Start()
    {
      _timer = new Timer(_ =>
      {
        try
        {
          lock (_lock)
          {
            _retryCount++;
            // The count rises on every tick, so with maxRetryCount 5 the action runs on ticks one
            // to five at most. Later ticks do nothing unless a response has arrived, and in that
            // case the timer is stopped.
            if (!_responseReceived && !_callInProgress && _retryCount <= _maxRetryCount)
            {
              ExecuteAction();
            }
            else if (_responseReceived)
            {
              // Stop the timer if response received
              _timer?.Change(Timeout.Infinite, Timeout.Infinite);
              _timer?.Dispose();
            }
          }
        }
        catch (Exception)
        {
          // An action that throws marks the query as answered, so the next tick stops the timer
          // instead of retrying.
          _responseReceived = true;
        }
      }, null, _startDelay, _interval);
    }

    private void ExecuteAction()
    {
      _callInProgress = true;
      _action?.Invoke();
      _callInProgress = false;
    }

    public void NotifyResponseReceived()
    {
      lock (_lock)
      {
        _responseReceived = true;
        if (_timer != null)
        {
          _timer?.Change(Timeout.Infinite, Timeout.Infinite);
          _timer?.Dispose();
        }
        _timer = null;
      }
    }

    public void Dispose()
    {
      _responseReceived = true;
      _timer?.Change(Timeout.Infinite, Timeout.Infinite);
      _timer?.Dispose();
    }
  }
}
