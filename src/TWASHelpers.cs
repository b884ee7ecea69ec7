using System;
using System.Net;
using System.IO;

public static class TWASHelpers
{
    static AsyncCallback HttpResponseCallback;
    static AsyncCallback HttpRequestAsyncCallback;

    /// <summary>
    /// Same as below, but outgoing
    /// </summary>
    public static void WithHttpResponseDoUpload(
        WebRequest request,
        Action<Stream> responseAction,
        Action<Exception> errorAction
        )
    {
        // func to run aync
        Action asyncWork
            = () =>
            {
              // The request itself is passed as async state and read back in the callback, so it
              // must be an HttpWebRequest or the cast throws.
              request.BeginGetRequestStream(new AsyncCallback(iar =>
              {
                  try
                  {
                      var req = (HttpWebRequest)(iar.AsyncState);
                      Stream sout = req.EndGetRequestStream(iar);

                      // Exceptions thrown inside responseAction are caught below and also reach
                      // errorAction.
                      responseAction(sout);
                  }
                  catch (Exception e)
                  {
                      // errorAction runs on a pool thread, not the caller's thread.
                      errorAction(e);
                  }
              }), request);
            };

        // the callback BeginInvoke took; unused now that QueueUserWorkItem launches the work
        AsyncCallback completedCallback
            = iar =>
            {
              Action act = (Action)iar.AsyncState;
              // EndInvoke would complete a call started by BeginInvoke (the delegate passed as
              // state); the QueueUserWorkItem below needs none, so this is never called.
              act.EndInvoke(iar);
            };
        // launch
        System.Threading.ThreadPool.QueueUserWorkItem(state => asyncWork());
    }

    /// <summary>
    /// If you're from a state that can't easily cope with OS threads,
    /// you can use this to create a threaded HTTP request
    /// and deal with the reply using your own function.
    /// </summary>
    /// <param name="request">Request to send</param>
    /// <param name="responseAction">Called with the response when the request completes</param>
    /// <param name="errorAction">Called with the exception if the request fails</param>
    public static void WithHttpResponseDo(
        WebRequest request,
        Action<HttpWebResponse> responseAction,
        Action<Exception> errorAction
        )
    {
        // func to run aync
        Action asyncWork
            = () =>
            {
              request.BeginGetResponse(new AsyncCallback(iar =>
              {
                  try
                  {
                      var req = (HttpWebRequest)(iar.AsyncState);
                      // Non-success HTTP statuses surface here as a WebException and go to
                      // errorAction, not responseAction.
                      var resp = (HttpWebResponse)req.EndGetResponse(iar);

                      // responseAction owns the response and must close it.
                      responseAction(resp);
                  }
                  catch (Exception e)
                  {
                      errorAction(e);
                  }
              }), request);
            };

        // the callback BeginInvoke took; unused now that QueueUserWorkItem launches the work
        AsyncCallback completedCallback
            = iar =>
            {
              Action act = (Action)iar.AsyncState;
              act.EndInvoke(iar);
            };
        // launch
        System.Threading.ThreadPool.QueueUserWorkItem(state => asyncWork());
    }
}
