/*
 * Runs a small HTTP listener in a background loop that StartAsync launches, handling one request
 * at a time until cancellation or Dispose. Each request either gets the upload page or, for a
 * multipart POST to /upload, has its first file part written under the name held in fileName. The
 * response is finished before _onUploaded receives the saved path, so the caller sets fileName
 * before the phone uploads and gets the path back only on success.
 */
using Ixdelia.BendMaster.Module.Production.ViewModels;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdelia.BendMaster.Module.Production.Components
{
    /// <summary>
    /// 图片上传服务：GET 返回上传页面，POST /upload 取表单中的图片，保存为 Images\fileName 后回调其路径。
    /// </summary>
    public class SimpleHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Action<string> _onUploaded;

        /// <summary>
        /// 上传图片保存的文件名
        /// </summary>
        public string fileName { get; set; }

        public SimpleHttpServer(int port, Action<string> onUploaded)
        {
            // The + wildcard accepts requests for any host name on the port.
            _listener.Prefixes.Add($"http://+:{port}/");
            _onUploaded = onUploaded;
        }

        /// <summary>
        /// The listener starts before the task is returned, so a refused port or URL ACL throws
        /// HttpListenerException to the caller.
        /// </summary>
        public Task StartAsync(CancellationToken token)
        {
            _listener.Start();
            return Task.Run(async () =>
            {
                // The token is checked only between requests; a pending GetContextAsync ends when
                // the listener is closed, not when the token is cancelled.
                while (!token.IsCancellationRequested && _listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        break; // 服务已关闭
                    }
                    // Handled inline, so requests are served one after another.
                    Handle(context);
                }
            });
        }

        private void Handle(HttpListenerContext context)
        {
            string savedPath = null;
            try
            {
                if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/upload")
                {
                    using var body = new MemoryStream();
                    // The whole body is buffered in memory before parsing.
                    context.Request.InputStream.CopyTo(body);
                    string boundary = MultipartFormDataParser.ExtractBoundary(context.Request.ContentType ?? "");
                    var file = boundary == null ? null : MultipartFormDataParser.ParseFirstFile(body.ToArray(), boundary);
                    // Returns 400 when the Content-Type has no boundary, no file part is found, or
                    // fileName has not been set.
                    if (file == null || string.IsNullOrEmpty(fileName))
                    {
                        context.Response.StatusCode = 400;
                    }
                    else
                    {
                        string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images");
                        Directory.CreateDirectory(directory);
                        savedPath = Path.Combine(directory, fileName);
                        // An existing file with the same name is overwritten.
                        File.WriteAllBytes(savedPath, file.Data);
                    }
                }
                else
                {
                    byte[] page = Encoding.UTF8.GetBytes(ProductOrderSettingDialogViewModel.UploadPageHtml);
                    context.Response.ContentType = "text/html; charset=utf-8";
                    context.Response.OutputStream.Write(page, 0, page.Length);
                }
            }
            catch (Exception)
            {
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
            // 回复手机端之后再通知界面
            if (savedPath != null)
            {
                // Runs on the listener's background task, not on the UI thread.
                _onUploaded?.Invoke(savedPath);
            }
        }

        public void Dispose()
        {
            // Closing the listener makes a waiting GetContextAsync throw, which ends the
            // StartAsync loop.
            _listener.Close();
        }
    }
}
