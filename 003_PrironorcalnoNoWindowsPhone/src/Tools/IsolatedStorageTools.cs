/*
 * Stores and loads files and settings in the application's isolated storage. A batch save keeps
 * the caller's stream and path lists in static fields; SaveFiles writes the head of both lists,
 * removes it and calls itself until either list is empty. ReadResourceFiles and ReadFiles walk a
 * path list the same way, collecting each existing file's bytes into a static list of
 * MemoryStreams that is returned. Because this state is static and shared, one batch must finish
 * before the next starts, and DisposeStream drops both lists. Typed key-value settings go through
 * IsolatedStorageSettings, and DeleteFile removes a single file.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Media.Imaging;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// IsolatedStorage 文件存储工具类
    /// </summary>
    public class IsolatedStorageTools
    {
        /// <summary>
        /// Streams still to save; entry i pairs with entry i of _SaveFilesPath, and both shrink
        /// from the front as each file is written.
        /// </summary>
        private
        static List<Stream> _SaveFiles = null;
        /// <summary>
        /// Results of the latest read; ReadResourceFiles returns this very list, not a copy.
        /// </summary>
        private
        static List<Stream> _ReadFiles = null;

        private
        static List<string> _SaveFilesPath = null;
        /// <summary>
        /// Paths still to read; the caller's list is held by reference and emptied from the front
        /// by ReadFiles.
        /// </summary>
        private
        static List<string> _ReadFilesPath = null;

        /// <summary>
        ///    保存资源文件 
        /// </summary>
        /// <param name="_fileStream">并发保存的文件</param>
        /// <param name="_filePath">并发保存的目录结构</param>
        /// <returns></returns>
        public
        static
        bool
        SaveResourceFiles(List<Stream> _fileStream, List<string> _filePath)
        {
            // The lists are kept by reference, so the save loop removes items from the caller's
            // own lists as it goes.
            _SaveFiles = _fileStream;
            _SaveFilesPath = _filePath;

            // Starts the chain only when both lists exist and are non-empty; otherwise nothing is
            // written.
            if (_SaveFiles != null
            && _SaveFilesPath != null
                    && _SaveFiles.Count >
            0
                    &&
            _SaveFilesPath.Count > 0)
                SaveFiles(_SaveFiles[0], _SaveFilesPath[0]);

            // Returns true in every case, even when no file was saved.
            return true;
        }

        /// <summary>
        /// Recursive file copy
        /// </summary>
        /// <param name="_stream"></param>
        /// <param name="_path"></param>
        private
        static
        void
        SaveFiles(Stream _stream, string _path)
        {
            using (IsolatedStorageFile _storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string _ipath = string.Empty;
                // Splits the path on '/' so directories can be created one level at a time;
                // "ad/img/a.png" gives "ad", "img" and "a.png".
                string[]
                _pathArr =
                        _path.Split(new[]{ '/' });
                                 // Takes the text after the last dot as the file type: "a.png"
                                 // gives "png"; with no dot LastIndexOf returns -1, the whole path
                                 // becomes the type, and the file goes through the non-JPEG
                                 // branch.
                                 string
                                 _type =
                                         _path.Substring(_path.LastIndexOf(".")
                                                         +
                                                         1);

                                                         // Skips the last piece, the file name, and creates
                                                         // each missing parent in turn, so "ad" exists before
                                                         // the directory combining "ad" and "img" is made.
                                                         for (int i = 0; i < _pathArr.Length - 1; i++)
                {
                    _ipath = Path.Combine(_ipath, _pathArr[i]);
                    if (_storage.DirectoryExists(_ipath))
                    {
                    }
                    else
                    {
                        _storage.CreateDirectory(_ipath);
                    }
                }

                using (IsolatedStorageFileStream _file = _storage.OpenFile(_path, FileMode.Create, FileAccess.Write))
                {
                    // Decodes the incoming stream as an image so its pixels can be re-encoded.
                    BitmapImage _image = new BitmapImage();
                    _image.SetSource(_stream);
                    WriteableBitmap _bitmap = new WriteableBitmap(_image);
                    int _w = _bitmap.PixelWidth;
                    int _h = _bitmap.PixelHeight;
                    // The extension match ignores case, so "JPG" and "Jpeg" also take this branch,
                    // encoded at quality 85 with the bitmap's own size.
                    if (_type.ToLower().Equals("jpg") || _type.ToLower().Equals("jpeg"))
                    {
                        _bitmap.SaveJpeg(_file, _w, _h, 0, 85);
                                             _file.Close();
                    }
                    else
                    {
                        EditableImage
                        _ext =
                                new
                        EditableImage(_w,
                                _h);

                                // Pixels is a flat row-major array, so pixel (x, y) sits at y *
                                // width + x; for example (2, 1) in a 4-pixel-wide image is index
                                // 6.
                                for (int y = 0; y < _h; y++)
                        {
                            for (int x = 0;
                            x <
                            _w;
                            x++)
                            {
                                // Each int packs alpha, red, green and blue from the high byte
                                // down; masking with 0xff after the shift keeps one byte even when
                                // the sign bit is set, so 0x80FF4020 yields red 0xFF, green 0x40,
                                // blue 0x20 and alpha 0x80.
                                int _pixel = _bitmap.Pixels[y * _w + x];
                                _ext.SetPixel
                                (x,
                                        y,
                                        (byte)
                                        ((_pixel
                                        >> 16)
                                                &
                                                0xff),
                                (byte)
                                        ((_pixel
                                                >> 8)
                                                &
                                                0xff),
                                (byte)
                                        ((_pixel)
                                        &
                                                0xff),
                                (byte)
                                        ((_pixel
                                        >> 24)
                                                &
                                                0xff));
                            }
                        }
                        // Copies the stream EditableImage produces into the storage file through
                        // one buffer of its full length.
                        Stream
                        _stres
                                =
                                _ext.GetStream();
                                int
                                _streamLen
                                		=
                                		(int)
                                		_stres.Length;
                                		byte[]
                                		_streamArr
                                				=
                                		new
                                		byte[_streamLen];
                                _stres.Read(_streamArr,
                                		0,
                                		_streamLen);
                                		_file.Write(_streamArr,
                                		0,
                                		_streamLen);
                                		_file.Close();
                    }
                }
            }

            // Runs after the storage handle is released: drops the pair just written and recurses
            // on the next, so call depth equals the number of files and the chain ends once either
            // list runs out.
            _SaveFiles.RemoveAt(0);
            _SaveFilesPath.RemoveAt(0);
            if (_SaveFiles.Count > 0
            && _SaveFilesPath.Count > 0)
            {
                SaveFiles(_SaveFiles[0], _SaveFilesPath[0]);
            }
        }

        /// <summary>
        /// 读取资源并返回可读取Stream
        /// </summary>
        /// <param name="_filePath"></param>
        /// <returns></returns>
        public
        static
        List<Stream>
        ReadResourceFiles(List<string> _filePath)
        {
            // Clearing the old list also empties whatever list the previous call returned, since
            // that was the same object.
            if (_ReadFiles != null)
            {
                _ReadFiles.Clear();
                _ReadFiles =
                        null;
            }
            // A null or empty path list leaves _ReadFiles null, so the caller receives null rather
            // than an empty list.
            if (_filePath != null
                        &&
                _filePath.Count
                        >
                0)
            {
                _ReadFilesPath =
                         _filePath;
                                  _ReadFiles =
                                  		new
                                  		List<Stream>();
                                          ReadFiles(_ReadFilesPath[0]);
            }
            return
                    _ReadFiles;
        }

        /// <summary>
        /// 递归读取文件
        /// </summary>
        /// <param name="_path"></param>
        private
        static
        void
        ReadFiles(string _path)
        {
            try
            {
                using (IsolatedStorageFile _storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // A missing file is skipped without adding anything, so the returned list can
                    // be shorter than the path list and its positions no longer line up with the
                    // paths.
                    if (_storage.FileExists(_path))
                    {
                        using (IsolatedStorageFileStream _file = _storage.OpenFile(_path, FileMode.Open, FileAccess.Read))
                        {
                            // Copies the whole file into memory so the returned MemoryStream stays
                            // readable after the storage file is closed.
                            byte[]
                            _fileArr =
                                    new
                                    byte[_file.Length];
                                            _file.Read(_fileArr,
                                            0,
                                            (int)
                                            _file.Length);
                                                    MemoryStream
                                                    _stream
                                                            =
                                                            new
                                                    MemoryStream
                                                    (_fileArr);
                                                    _ReadFiles.Add(_stream);
                        }
                    }
                }
            }
            catch
            {
                // Any exception stops the walk: the failing path and the rest stay in
                // _ReadFilesPath, and only streams read so far are returned.
                return;
            }

            // Removes the path just handled and recurses on the next one until the list is empty.
            _ReadFilesPath.RemoveAt(0);
            if (_ReadFilesPath.Count >
            0)
            {
                ReadFiles(_ReadFilesPath[0]);
            }
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_key"></param>
        /// <returns></returns>
        public
        static
        T
        GetIsolatedSetting<T>(string _key)
        {
            IsolatedStorageSettings
            _settings
                    =
                    IsolatedStorageSettings.ApplicationSettings;
                    T
                    _r;
                    // When the key is missing, TryGetValue leaves default(T), so a missing
                    // reference-type setting comes back as null and a missing number as zero.
                    _settings.TryGetValue<T>(_key,
            out
                    _r);

                    return
                    _r;
        }

        /// <summary>
        /// 保存对象在Isolated
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_key"></param>
        /// <param name="_value"></param>
        public
        static
        void
        SetIsolatedSetting<T>(string _key,
                T
                _value)
                where
                T
                : class
        {
            // The class constraint limits values to reference types; Save writes the settings out
            // at once, so the value persists even if the app closes right after.
            IsolatedStorageSettings _settings = IsolatedStorageSettings.ApplicationSettings;
            _settings[_key] = _value;
            _settings.Save();
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="_filePath"></param>
        public
        static
        void
        DeleteFile(string _filePath)
        {
            using (IsolatedStorageFile _storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (_storage.FileExists(_filePath))
                {
                    _storage.DeleteFile(_filePath);
                }
            }
        }

        /// <summary>
        /// 弹出所有流
        /// </summary>
        public
        static
        void
        DisposeStream()
        {
            // Only releases the list references; the next read or save call sets them again.
            if (_ReadFiles != null)
            {
                _ReadFiles.Clear();
                _ReadFiles =
                        null;
            }
            if (_SaveFiles !=
            null)
            {
                _SaveFiles.Clear();
                _SaveFiles =
                        null;
            }
        }
    }
}
