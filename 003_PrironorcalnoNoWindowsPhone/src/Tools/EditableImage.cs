using System.IO;
using System.IO.Compression;
using System.Text;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// 可逐点写入的 RGBA 图片,编码为 PNG 流.
    /// </summary>
    public class EditableImage
    {
        private static uint[] _CrcTable = null;
        private int _width;
        private int _height;
        private byte[] _rows;               // 每行: 过滤字节(0) + RGBA 像素.

        public EditableImage(int width, int height)
        {
            _width = width;
            _height = height;
            _rows = new byte[(width * 4 + 1) * height];
        }

        public void SetPixel(int x, int y, byte red, byte green, byte blue, byte alpha)
        {
            int _i = y * (_width * 4 + 1) + 1 + x * 4;
            _rows[_i] = red;
            _rows[_i + 1] = green;
            _rows[_i + 2] = blue;
            _rows[_i + 3] = alpha;
        }

        /// <summary>
        /// PNG 流,位置在开头
        /// </summary>
        public Stream GetStream()
        {
            MemoryStream _png = new MemoryStream();
            _png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

            byte[] _header = new byte[13];
            PutInt(_header, 0, (uint)_width);
            PutInt(_header, 4, (uint)_height);
            _header[8] = 8;                 // 8 位
            _header[9] = 6;                 // RGBA
            WriteChunk(_png, "IHDR", _header);

            MemoryStream _data = new MemoryStream();
            using (ZLibStream _zlib = new ZLibStream(_data, CompressionLevel.Optimal, true))
            {
                _zlib.Write(_rows, 0, _rows.Length);
            }
            WriteChunk(_png, "IDAT", _data.ToArray());
            WriteChunk(_png, "IEND", new byte[0]);

            _png.Seek(0, SeekOrigin.Begin);
            return _png;
        }

        private static void WriteChunk(Stream _stream, string _type, byte[] _data)
        {
            byte[] _chunk = new byte[_data.Length + 12];
            PutInt(_chunk, 0, (uint)_data.Length);
            Encoding.UTF8.GetBytes(_type, 0, 4, _chunk, 4);
            _data.CopyTo(_chunk, 8);
            PutInt(_chunk, _data.Length + 8, Crc(_chunk, 4, _data.Length + 4));
            _stream.Write(_chunk, 0, _chunk.Length);
        }

        private static void PutInt(byte[] _buffer, int _offset, uint _value)
        {
            _buffer[_offset] = (byte)(_value >> 24);
            _buffer[_offset + 1] = (byte)(_value >> 16);
            _buffer[_offset + 2] = (byte)(_value >> 8);
            _buffer[_offset + 3] = (byte)_value;
        }

        private static uint Crc(byte[] _buffer, int _offset, int _count)
        {
            if (_CrcTable == null)
            {
                uint[] _table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    _table[n] = c;
                }
                _CrcTable = _table;
            }
            uint _crc = 0xFFFFFFFF;
            for (int i = _offset; i < _offset + _count; i++)
                _crc = _CrcTable[(_crc ^ _buffer[i]) & 0xFF] ^ (_crc >> 8);
            return _crc ^ 0xFFFFFFFF;
        }
    }
}
