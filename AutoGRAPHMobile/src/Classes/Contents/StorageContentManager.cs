/*
 * Keeps server content, a zip archive, unpacked under local storage and turns it into image
 * sources. LoadFiles runs on its own thread. It builds the folder AutoGRAPHMobile/<host>/<name>
 * and sends a HEAD request. It then compares the server's Last-Modified time and a hash read from
 * a sibling .txt file with the stored ones, and only then downloads the archive into memory and
 * unpacks it with unzip. The returned ResultDownloadContent carries the folder, time and hash the
 * caller keeps for the next call. LoadImageSource is then called off the UI thread on that result
 * to walk the folder and map names to image files.
 */
#region Using Directives

using System;
using System.IO;
using System.Threading;

using System.Diagnostics;
using System.IO.Compression;

using System.Net;
using System.Text;
using System.Net.Http;
using System.Security.Authentication;

using System.Threading.Tasks;
using Xamarin.Forms;

using XamarinLibrary.Dependency;

using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.Server;
using System.Collections.Generic;

#endregion

namespace AutoGRAPHMobile.Classes.Contents
{
    class StorageContentManager
    {       
        /// <summary>
        /// Buffer size in bytes for each read from the response stream (25 KiB).
        /// </summary>
        const int SIZE_STEP_DOWNLOAD = 25600;

        /// <summary>
        /// Path segment at which the non-car mode cuts file paths to form keys; files whose path
        /// lacks it are not mapped.
        /// </summary>
        const string FILTER_CONTENT = "/icons-statuses/";

        /// <summary>
        /// Delay in milliseconds after each progress report, so the UI has time to show it before
        /// work continues.
        /// </summary>
        const int TIMEOUT_UPDATE_UI = 10;

        #region Public

        internal static string GetHostName(string domain)
        {
            return domain.Replace("http:", "").Replace("https:", "").Replace("/", "_").Replace("\\\\", "_").Replace(".", "_").Replace(":", "_");
        }
        
        /// <summary>
        /// Проверка актуальности содержимого и когда требуется загрузка - загрузка файлов с сервера.
        /// </summary>
        /// <returns>ResultDownloadContent</returns>
        /// <param name="domain">URL сайта</param>
        /// <param name="content">Относительный путь к контенту от корня сайта</param>
        /// <param name="reportPercent">Метод обратного вызова о ходе выполнения операции</param>
        /// <param name="sLastModified">время последней загрузки контента</param>
        /// <param name="sLastSha">hash время последней загрузки контента контента</param>
        internal static Task<ResultDownloadContent> LoadFiles(string domain, string content, ReportPercent reportPercent, DateTime sLastModified, string sLastSha)
        {
            // The result reaches the caller only through this source, which is set once at the end
            // of the worker whether the check succeeded, found nothing or failed.
            TaskCompletionSource<ResultDownloadContent> tcs = new TaskCompletionSource<ResultDownloadContent>();
            Thread thread = new Thread(async () =>
            {
                ResultDownloadContent resultDownloadContent = new ResultDownloadContent();

                try
                { 
                    IManagerFileSystem managerFileSystem = DependencyService.Get<IManagerFileSystem>();

                    string _sha = string.Empty;
                    // The archive name without its extension names the local folder; for example
                    // content "/files/pack.zip" gives "pack".
                    string _name = Path.GetFileNameWithoutExtension(content);

                    string _hostName = GetHostName(domain);

                    string storagePath = managerFileSystem.LocalStoragePath;

                    // Stays true unless the final content folder already existed; a folder that is
                    // new or was just created forces a download.
                    bool IsNoFolder = true;

                    string folderPath = Path.Combine(storagePath, "AutoGRAPHMobile");
                    if (Directory.Exists(folderPath))
                    {
                        // Called on the root folder on every run, whether the folder was just
                        // created or was already there.
                        managerFileSystem.NoMedia(folderPath);

                        folderPath = Path.Combine(folderPath, _hostName);
                        if (Directory.Exists(folderPath))
                        {
                            folderPath = Path.Combine(folderPath, _name);
                            if (Directory.Exists(folderPath))
                                IsNoFolder = false;
                            else
                                Directory.CreateDirectory(folderPath);
                        }
                        else
                        {
                            folderPath = Path.Combine(folderPath, _name);
                            Directory.CreateDirectory(folderPath);
                        }
                    }
                    else
                    {
                        Directory.CreateDirectory(folderPath);

                        managerFileSystem.NoMedia(folderPath);

                        // Combining three parts and calling CreateDirectory once creates the host
                        // and content folders together.
                        folderPath = Path.Combine(folderPath, _hostName, _name);

                        Directory.CreateDirectory(folderPath);
                    }

                    // With a stored time and an existing folder, the result starts out pointing at
                    // the old content. It therefore stays usable if the HEAD request reports not
                    // found or a later step throws.
                    if (sLastModified != DateTime.MinValue)
                    {
                        if(!IsNoFolder)
                          resultDownloadContent.InitFolder(folderPath, sLastModified, sLastSha, -1, -1, -1);
                    }

                    string targetUrl = domain + content;
                    
                    var httpClientHandler = HttpClientAndContent.GetHttpClientHandler();
                    // Limits the handler to TLS 1.2 and 1.3.
                    httpClientHandler.SslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13;

                    using (HttpClient client = new HttpClient(httpClientHandler))
                    {
                        HttpClientAndContent.EditRequestHeaders(client.DefaultRequestHeaders, RequestBuilder.NO_AG_ORGID);

                        // The 90-second limit applies to every request made with this client: the
                        // HEAD, the hash file and the archive.
                        client.Timeout = TimeSpan.FromSeconds(90);

                        HttpRequestMessage requestMessageHead = new HttpRequestMessage();
                        requestMessageHead.RequestUri = new Uri(targetUrl);
                        requestMessageHead.Method = HttpMethod.Head;
                            
                        // HEAD fetches headers only, so deciding whether to download costs no body
                        // transfer.
                        using (HttpResponseMessage responseHead = await client.SendAsync(requestMessageHead))
                        {
                            if (responseHead.StatusCode == HttpStatusCode.NotFound)
                            {
                                resultDownloadContent.InitError(string.Format("\"{0}\" {1}", _name, AGResources.StringNotFound.ToLower()));
                                resultDownloadContent.status = StatusDownloadContent.NOT_LOADED_NOT_FOUND;
                            }
                            else
                            {
                                // DateTimeOffset.DateTime drops the offset. With no Last-Modified
                                // header the current UTC time is used, so any earlier stored time
                                // counts as modified.
                                DateTime lastModified = responseHead.Content.Headers.LastModified?.DateTime ?? DateTime.UtcNow;

                                // With no stored hash, the new hash is fetched up front from the
                                // same URL with a .txt extension; for example ".../pack.zip"
                                // becomes ".../pack.txt".
                                if (string.IsNullOrEmpty(sLastSha))
                                    _sha = await GetSha(Path.ChangeExtension(targetUrl, "txt"), client);

                                bool IsDownload;

                                if (IsNoFolder)
                                {
                                    IsDownload = true;
                                    resultDownloadContent.status = StatusDownloadContent.LOADED_NO_FOLDER;
                                }
                                else
                                {
                                    // Downloads only when the server time is later than the stored
                                    // one; an equal or older time gives NOT_LOADED_NOT_MODIFIED.
                                    IsDownload = sLastModified < lastModified;
                                    if(IsDownload)
                                    {
                                        resultDownloadContent.status = StatusDownloadContent.LOADED_MODIFIED;

                                        if(string.IsNullOrEmpty(_sha))
                                            _sha = await GetSha(Path.ChangeExtension(targetUrl, "txt"), client);

                                        // When both hashes are known, a newer time alone is not
                                        // enough: equal hashes cancel the download, and different
                                        // ones mark LOADED_NEW_SHA. If either hash is empty, the
                                        // status stays LOADED_MODIFIED and the download goes
                                        // ahead.
                                        if(!string.IsNullOrEmpty(_sha) && !string.IsNullOrEmpty(sLastSha))
                                        {
                                            if (_sha == sLastSha)
                                            {
                                                IsDownload = false;
                                                resultDownloadContent.status = StatusDownloadContent.NOT_LOADED_EQUAL_SHA;
                                            }
                                            else
                                                resultDownloadContent.status = StatusDownloadContent.LOADED_NEW_SHA;
                                        }
                                    }
                                    else
                                        resultDownloadContent.status = StatusDownloadContent.NOT_LOADED_NOT_MODIFIED;
                                }

                                long DownloadSize = -1;
                                long DownloadMilliseconds = -1;
                                long UnzipMilliseconds = -1;

                                if (IsDownload)
                                {
                                    if (string.IsNullOrEmpty(_sha))
                                        _sha = await GetSha(Path.ChangeExtension(targetUrl, "txt"), client);

                                    // From here on, the final InitFolder stores the fresh hash, or
                                    // an empty one if the .txt file could not be read, and never
                                    // the old hash for new content.
                                    sLastSha = string.Empty;

                                    if (reportPercent != null)
                                    {
                                        reportPercent(new DownloadBytesProgress(AGResources.StringLoading1 + _name, 0));

                                        await Task.Delay(TIMEOUT_UPDATE_UI);
                                    }

                                    Stopwatch sw = Stopwatch.StartNew();

                                    // ResponseHeadersRead lets the body be read in
                                    // SIZE_STEP_DOWNLOAD chunks; the whole archive is still
                                    // collected in memory before unpacking.
                                    using (HttpResponseMessage response = await client.GetAsync(targetUrl, HttpCompletionOption.ResponseHeadersRead))
                                    {
                                        using (Stream streamToReadFrom = await response.Content.ReadAsStreamAsync())
                                        {
                                            using (MemoryStream stream = new MemoryStream())
                                            {
                                                byte[] buffer = new byte[SIZE_STEP_DOWNLOAD];

                                                int read = 0;
                                                while ((read = streamToReadFrom.Read(buffer, 0, buffer.Length)) > 0)
                                                    stream.Write(buffer, 0, read);

                                                DownloadSize = stream.Length;
                                                DownloadMilliseconds = sw.ElapsedMilliseconds;

                                                if (reportPercent != null)
                                                {
                                                    reportPercent(new DownloadBytesProgress(AGResources.StringUnpacking + _name, 0));

                                                    await Task.Delay(TIMEOUT_UPDATE_UI);
                                                }

                                                // Clearing the folder first means that if unzip
                                                // throws, for example because the data is not a zip,
                                                // the outer catch returns a result with no valid
                                                // folder rather than the old one.
                                                resultDownloadContent.ResetFolder();

                                                Stopwatch swUnzip = Stopwatch.StartNew();
                                                
                                                // Unpacks over the existing folder; files that are
                                                // not in the new archive stay in place.
                                                unzip(stream, folderPath, null);

                                                UnzipMilliseconds = swUnzip.ElapsedMilliseconds;
                                            }
                                        }
                                    }
                                }

                                
                                // Reached for every outcome except not found and exceptions. When
                                // nothing was downloaded the figures stay -1, and the stored hash
                                // is kept unless a fresh one was fetched.
                                resultDownloadContent.InitFolder(folderPath, lastModified, string.IsNullOrEmpty(_sha) ? sLastSha : _sha, DownloadSize, DownloadMilliseconds, UnzipMilliseconds);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any thrown failure ends here, and the result keeps whatever folder was set
                    // before the failure.
                    resultDownloadContent.InitError(ex.Message);
                    resultDownloadContent.status = StatusDownloadContent.EXCEPTION_LOAD;
                }

                tcs.SetResult(resultDownloadContent);
            });

            // The worker starts here; the task returned below completes only when the worker sets
            // the result.
            thread.Start();

            return tcs.Task;
        }
        

        internal static Task LoadImageSource(ResultDownloadContent resultDownloadContent, ReportPercent reportPercent, TypeZipLoadFiles typeZip)
        {
            return Task.Factory.StartNew(() =>
            {
                // Throwing here faults the returned task, so callers must start this from a
                // background thread.
                var dependencyService = DependencyService.Get<ICheckMainThread>();
                if (dependencyService.IsUIThread())
                    throw new Exception("Main thread");

                // A missing result, or one without a folder, is left as it is and the task
                // completes with nothing set.
                if (resultDownloadContent != null && resultDownloadContent.IsFolderValid())
                {
                    if (reportPercent != null)
                        reportPercent(new DownloadBytesProgress(AGResources.StringReadingСontent, 0));

                    string folderPath = resultDownloadContent.folderPath;

                    try
                    {
                        // The new dictionary is assigned only after the whole walk succeeds. On
                        // failure the previous map is kept and the status becomes EXCEPTION_READ.
                        Dictionary<string, ImageSourcePropsBase> dicImageSource = new Dictionary<string, ImageSourcePropsBase>();
                        LoadImageSource(folderPath, dicImageSource, typeZip);
                        resultDownloadContent.dicImageSource = dicImageSource;
                    }
                    catch(Exception ex)
                    {
                        resultDownloadContent.InitError(ex.Message);
                        resultDownloadContent.status = StatusDownloadContent.EXCEPTION_READ;
                    }
                }
            });
        }

        #endregion Public

        #region Private
        
        /// <summary>
        /// Walks the folder depth first, handling files before subfolders and adding one entry per
        /// key. The first file found for a key wins, and later files with that key are skipped.
        /// </summary>
        private static void LoadImageSource(string folderPath, Dictionary<string, ImageSourcePropsBase> dicImageSource, TypeZipLoadFiles typeZip)
        {
            var filesPath = Directory.GetFiles(folderPath);

            // Car archives are keyed by bare file name, so files with the same name in different
            // subfolders collapse into one key, with the shallower file kept.
            if (typeZip == TypeZipLoadFiles.CAR_ZIP)
            {
                for (int i = 0; i < filesPath.Length; i++)
                {
                    string filePath = filesPath[i];

                    var key = Path.GetFileNameWithoutExtension(filePath);

                    if (!dicImageSource.ContainsKey(key))
                        dicImageSource.Add(key, new ImageSourcePropsFile(filePath));
                }
            }
            else
            {
                for (int i = 0; i < filesPath.Length; i++)
                {
                    string absoluteFilePath = filesPath[i];

                    int startIndex = absoluteFilePath.IndexOf(FILTER_CONTENT);

                    if (startIndex > -1)
                    {
                        // Keys keep the subpath after the filter, minus the extension. For example
                        // ".../icons-statuses/moving/a.png" gives "moving/a", and a file directly
                        // under the filter folder gives "a".
                        string relativeFilePath = absoluteFilePath.Remove(0, startIndex + FILTER_CONTENT.Length);

                        relativeFilePath = System.IO.Path.Combine(Path.GetDirectoryName(relativeFilePath), Path.GetFileNameWithoutExtension(relativeFilePath));

                        if (!dicImageSource.ContainsKey(relativeFilePath))
                            dicImageSource.Add(relativeFilePath, new ImageSourcePropsFile(absoluteFilePath));
                    }
                }
            }

            var dirs = Directory.GetDirectories(folderPath);
            foreach (var dir in dirs)
                LoadImageSource(dir, dicImageSource, typeZip);
        }
        

        /// <value>URL файла с hash</value>
        private static async Task<string> GetSha(string targetUrlCrc, HttpClient client)
        {
            // Returns the trimmed body of the hash file, or an empty string on a non-success
            // status, an empty body or any exception, so a missing hash never stops the download
            // decision.
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(targetUrlCrc, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();

                        if(!string.IsNullOrEmpty(result))
                          return result.Trim();
                    }
                }
            }
            catch {  }

            return string.Empty;
        }

        /// <summary>
        /// Распакоска zip-архива в стриме в папку для извлечения.
        /// </summary>
        /// <param name="stream">Input zip-stream.</param>
        /// <param name="strDestFolderPath">String destination folder path.</param>
        /// <param name="reportPercent">Метод обратного вызова с % выполнения</param>
        private static void unzip(Stream stream, string strDestFolderPath, ReportPercentZip reportPercent)
        {
            // Entry names in the archive are decoded with code page 866.
            Encoding cp866 = Encoding.GetEncoding(866);
            // Passing leaveOpen as true leaves the memory stream to the caller's using block.
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read, true, cp866))
            {                
                int entriesLoad = 0;
                int entriesCount = zip.Entries.Count;
                                
                int percentOld = 0;
                int percent = 0;

                // The trailing separator makes the prefix check below reject sibling folders such
                // as "pack2" next to "pack", as well as paths that climb out with "..".
                string destRootPath = Path.GetFullPath(strDestFolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                                
                if (reportPercent != null)
                    reportPercent(percent);

                for (int i = 0; i < entriesCount; i++) 
                {
                    var entry = zip.Entries[i];
                    try
                    {
                        string entryFilePath = Path.GetFullPath(Path.Combine(strDestFolderPath, entry.FullName));

                        // An entry that resolves outside the folder throws; the exception is
                        // caught below, the entry is skipped, and the loop goes on with the next
                        // entry.
                        if (!entryFilePath.StartsWith(destRootPath, StringComparison.Ordinal))
                            throw new IOException(string.Format("Entry \"{0}\" is outside the destination folder", entry.FullName));

                        string destPath = Path.GetDirectoryName(entryFilePath);
                        if (!Directory.Exists(destPath))
                        {
                            Directory.CreateDirectory(destPath);
                        }

                        // Entries with an empty Name are directories, so only their folder is
                        // created.
                        if (!string.IsNullOrEmpty(entry.Name))
                        {
                            if (File.Exists(entryFilePath))
                                File.Delete(entryFilePath);

                            string path = null;

                            // A file at the same path without the extension is also removed; for
                            // example "a" is deleted before "a.png" is written.
                            path = System.IO.Path.Combine(Path.GetDirectoryName(entryFilePath), Path.GetFileNameWithoutExtension(entryFilePath));

                            if (File.Exists(path))
                                File.Delete(path);

                            using (FileStream fs = File.Create(entryFilePath))
                            using (Stream entryStream = entry.Open())
                            {
                                entryStream.CopyTo(fs);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Counted even when an entry failed, so progress still reaches 100.
                    entriesLoad++;

                    if(reportPercent != null)
                    {
                        // The integer percent is reported only when it changes; with 3 entries the
                        // reports are 0, 33, 66 and 100.
                        percent = (entriesLoad * 100) / entriesCount;
                        if (percentOld != percent)
                        {
                            percentOld = percent;
                            reportPercent(percent);
                        }   
                    }
                }
            }
        }
        #endregion Private
    }
}
