/*
 * Runs legacy WWW requests as coroutines on this component and reports the outcome through
 * callbacks. Each StartRequestProcess overload builds the request from a URL plus optional form
 * and headers, then hands it to RequestProcessor. That coroutine polls until the request finishes
 * or a 30-second timeout passes, calls the progress callback on each poll, and ends with either
 * the completion or the error callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class HttpTransport : MonoBehaviour {




    public float requestUploadProgress { private set; get; }
    public float requestDownloadProgress { private set; get; }




    /// <summary>
    /// The coroutine runs on this component, so its GameObject must be active or StartCoroutine
    /// fails.
    /// </summary>
    public void StartRequestProcess(string url, Action<Exception> errorCallback, Action<WWW> processCallback, Action<WWW> completeCallback)
    {
        var request = new WWW(url);
        StartCoroutine(RequestProcessor(request, errorCallback, processCallback, completeCallback));
    }

    public void StartRequestProcess(string url, Dictionary<string, string> headers, Action<Exception> errorCallback, Action<WWW> processCallback, Action<WWW> completeCallback)
    {
        var request = new WWW(url, null, headers);
        StartCoroutine(RequestProcessor(request, errorCallback, processCallback, completeCallback));
    }

    public void StartRequestProcess(string url, WWWForm form, Action<Exception> errorCallback, Action<WWW> processCallback, Action<WWW> completeCallback)
    {
        var request = new WWW(url, form);
        StartCoroutine(RequestProcessor(request, errorCallback, processCallback, completeCallback));
    }

    /// <summary>
    /// Passes form.data with the caller's headers only, so any header the form itself would set
    /// must be included in headers.
    /// </summary>
    public void StartRequestProcess(string url, WWWForm form, Dictionary<string, string> headers, Action<Exception> errorCallback, Action<WWW> processCallback, Action<WWW> completeCallback)
    {
        var request = new WWW(url, form.data, headers);
        StartCoroutine(RequestProcessor(request, errorCallback, processCallback, completeCallback));
    }

    public IEnumerator RequestProcessor(WWW request, Action<Exception> errorCallback, Action<WWW> processCallback, Action<WWW> completeCallback)
    {
        Debug.Log(string.Format("{0} - {1}: start new request for URL: {2}", DateTime.Now.ToString("HH:mm:ss:fff"), this.GetType().Name, request.url));

        // The timeout uses Time.time, which is scaled game time, so a time scale of zero stops the
        // 30-second count.
        float startTime = Time.time;
        while (request.isDone == false)
        {

            if (Time.time > startTime + 30)
            {
                Debug.LogError(string.Format("{0} - {1}: request error, message: \"{2}\"", DateTime.Now.ToString("HH:mm:ss:fff"), this.GetType().Name, "request timeout"));
                request.Dispose();
                if (errorCallback != null)
                {
                    errorCallback(new Exception("Request timeout"));
                }
                yield break;
            }

            if (processCallback != null)
            {
                processCallback(request);
            }

            yield return new WaitForSeconds(0.2f);
        }

        // One more progress report after completion lets the callback see the final state.
        if (processCallback != null)
        {
            processCallback(request);
        }

        StringBuilder headers = new StringBuilder();
        if (request.responseHeaders != null)
        {
            foreach (KeyValuePair<string, string> kv in request.responseHeaders)
            {
                headers.AppendLine(string.Format("{0}:{1}", kv.Key, kv.Value));
            }
        }

        yield return new WaitForSeconds(0.2f);

        // On success the request is handed to completeCallback undisposed, so the callback can
        // still read its text.
        if (string.IsNullOrEmpty(request.error) == true)
        {
            Debug.Log(string.Format("{0} - {1}: request successfully completed!\nHEADERS:\n{2}", DateTime.Now.ToString("HH:mm:ss:fff"), this.GetType().Name, headers.ToString()));

            if (completeCallback != null)
            {
                completeCallback(request);
            }
        }
        else
        {
            Debug.LogError(string.Format("{0} - {1}: request error, message: \"{2}\" response headers: {3}", DateTime.Now.ToString("HH:mm:ss:fff"), this.GetType().Name + " /// " + request.url, request.error, headers.ToString()));
            string error = request.error;

            // A yield break inside try still runs finally, so the request is disposed and
            // errorCallback gets the message from the JSON body when it parses, or the raw request
            // error otherwise.
            try
            {
                var errorToRead = LitJson.JsonMapper.ToObject<HttpError>(request.text);
                error = errorToRead.error;
                yield break;
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                yield break;
            }
            finally
            {
                request.Dispose();
                
                if (errorCallback != null)
                {
                    errorCallback(new Exception(error));
                }
            }
        }
    }


}
