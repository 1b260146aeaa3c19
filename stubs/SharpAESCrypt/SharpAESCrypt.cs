/*
 * Stand-in for the SharpAESCrypt library (the SharpAESCrypt stream class), compiled into the
 * PrilaNor assembly. A password-based AES-256 stream in the AES Crypt stream format, version 2:
 * "AES", version 2, reserved byte, extensions, IV1, IV2 and key encrypted under the key derived
 * from IV1 and the password (SHA-256, 8192 rounds), their HMAC-SHA256, the data in AES-256-CBC,
 * the data length modulo 16, and the HMAC-SHA256 of the data.
 *
 * entryMode false: the stream is the whole file; closing this stream closes the inner stream.
 * entryMode true: the stream is one entry inside a .spe container. It starts at the inner stream's
 * position, never closes it and never asks its Length. The header then holds the extension
 * "ENTRY_LENGTH" (8 bytes, big-endian: the length of the encrypted data), filled in by
 * FlushFinalBlock, so that reading stops exactly at the end of the entry; the inner stream is left
 * there once the last data has been read. After FlushFinalBlock the inner stream stands at the end
 * of the entry.
 *
 * A wrong password throws CryptographicException from the constructor; data that fails its HMAC
 * throws CryptographicException when its end is read. A stream that is not AES Crypt version 2
 * throws InvalidDataException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PrilaNor._0
{
    public class SharpAESCrypt : Stream
    {
        private const int BLOCK = 16;
        private const int TRAILER = 1 + 32;                     // length modulo 16, HMAC
        private const int CHUNK = 64 * 1024;
        private const string ENTRY_LENGTH = "ENTRY_LENGTH";

        private Stream stream;
        private OperationMode mode;
        private bool entryMode;
        private bool finished;
        private bool disposed;

        private Aes aes;
        private ICryptoTransform transform;
        private HMACSHA256 hmac;
        private long position;

        // Encrypt
        private byte[] pending = new byte[BLOCK];
        private int pendingCount;
        private long lengthFieldPos = -1;
        private long cipherLength;

        // Decrypt
        private long cipherLeft = -1;                           // -1: the data ends where the inner stream ends
        private byte[] inBuf;
        private int inCount;
        private byte[] plainBuf = new byte[0];
        private int plainPos;
        private int plainCount;

        /// <summary>
        /// The public SharpAESCrypt library has no entry mode and does not write or read an
        /// ENTRY_LENGTH header extension, so any behaviour that depends on entryMode being true
        /// comes from this stub alone.
        /// </summary>
        public SharpAESCrypt(string password, Stream stream, OperationMode mode, bool entryMode)
        {
            if (password == null)
                throw new ArgumentNullException("password");
            if (stream == null)
                throw new ArgumentNullException("stream");

            this.stream = stream;
            this.mode = mode;
            this.entryMode = entryMode;

            byte[] passwordBytes = Encoding.Unicode.GetBytes(password);
            if (mode == OperationMode.Encrypt)
            {
                writeHeader(passwordBytes);
            }
            else
            {
                readHeader(passwordBytes);
            }
        }

        private static byte[] deriveKey(byte[] iv, byte[] password)
        {
            byte[] key = new byte[32];
            Array.Copy(iv, key, iv.Length);
            using (SHA256 sha = SHA256.Create())
            {
                byte[] buf = new byte[32 + password.Length];
                Array.Copy(password, 0, buf, 32, password.Length);
                for (int i = 0; i < 8192; i++)
                {
                    Array.Copy(key, buf, 32);
                    key = sha.ComputeHash(buf);
                }
            }
            return key;
        }

        private static Aes createAes(byte[] key, byte[] iv)
        {
            Aes aes = Aes.Create();
            aes.KeySize = 256;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.None;
            aes.Key = key;
            aes.IV = iv;
            return aes;
        }

        private void writeHeader(byte[] password)
        {
            MemoryStream head = new MemoryStream();
            head.Write(new byte[] { (byte)'A', (byte)'E', (byte)'S', 2, 0 }, 0, 5);
            writeExtension(head, "CREATED_BY", Encoding.ASCII.GetBytes("SP Widget"));
            int lengthFieldOffset = -1;
            if (entryMode)
            {
                // -1 until FlushFinalBlock knows the length
                lengthFieldOffset = (int)head.Length + 2 + ENTRY_LENGTH.Length + 1;
                writeExtension(head, ENTRY_LENGTH, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF });
            }
            head.WriteByte(0);
            head.WriteByte(0);

            byte[] iv1 = new byte[BLOCK];
            byte[] iv2 = new byte[BLOCK];
            byte[] key2 = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(iv1);
                rng.GetBytes(iv2);
                rng.GetBytes(key2);
            }

            byte[] key1 = deriveKey(iv1, password);
            byte[] ivKey = new byte[48];
            Array.Copy(iv2, ivKey, 16);
            Array.Copy(key2, 0, ivKey, 16, 32);
            byte[] encIvKey;
            using (Aes aes1 = createAes(key1, iv1))
            using (ICryptoTransform enc = aes1.CreateEncryptor())
            {
                encIvKey = enc.TransformFinalBlock(ivKey, 0, ivKey.Length);
            }
            byte[] mac;
            using (HMACSHA256 h = new HMACSHA256(key1))
            {
                mac = h.ComputeHash(encIvKey);
            }

            head.Write(iv1, 0, iv1.Length);
            head.Write(encIvKey, 0, encIvKey.Length);
            head.Write(mac, 0, mac.Length);

            if (entryMode && stream.CanSeek)
                lengthFieldPos = stream.Position + lengthFieldOffset;
            stream.Write(head.ToArray(), 0, (int)head.Length);

            aes = createAes(key2, iv2);
            transform = aes.CreateEncryptor();
            hmac = new HMACSHA256(key2);
        }

        private static void writeExtension(Stream s, string name, byte[] value)
        {
            int length = name.Length + 1 + value.Length;
            s.WriteByte((byte)(length >> 8));
            s.WriteByte((byte)length);
            byte[] nameBytes = Encoding.ASCII.GetBytes(name);
            s.Write(nameBytes, 0, nameBytes.Length);
            s.WriteByte(0);
            s.Write(value, 0, value.Length);
        }

        private void readExact(byte[] buf, int offset, int count)
        {
            while (count > 0)
            {
                int read = stream.Read(buf, offset, count);
                if (read <= 0)
                    throw new InvalidDataException("The encrypted stream ends too early");
                offset += read;
                count -= read;
            }
        }

        private void readHeader(byte[] password)
        {
            byte[] magic = new byte[5];
            readExact(magic, 0, magic.Length);
            if (magic[0] != 'A' || magic[1] != 'E' || magic[2] != 'S')
                throw new InvalidDataException("Not an AES Crypt stream");
            if (magic[3] != 2)
                throw new InvalidDataException("Unsupported AES Crypt version " + magic[3]);

            byte[] two = new byte[2];
            while (true)
            {
                readExact(two, 0, 2);
                int length = (two[0] << 8) | two[1];
                if (length == 0)
                    break;
                byte[] ext = new byte[length];
                readExact(ext, 0, length);
                int zero = Array.IndexOf(ext, (byte)0);
                if (zero == ENTRY_LENGTH.Length && length == zero + 1 + 8 &&
                    Encoding.ASCII.GetString(ext, 0, zero) == ENTRY_LENGTH)
                {
                    long value = 0;
                    for (int i = zero + 1; i < length; i++)
                        value = (value << 8) | ext[i];
                    if (value >= 0)
                        cipherLeft = value;
                }
            }

            byte[] iv1 = new byte[BLOCK];
            byte[] encIvKey = new byte[48];
            byte[] mac = new byte[32];
            readExact(iv1, 0, iv1.Length);
            readExact(encIvKey, 0, encIvKey.Length);
            readExact(mac, 0, mac.Length);

            byte[] key1 = deriveKey(iv1, password);
            using (HMACSHA256 h = new HMACSHA256(key1))
            {
                if (!sameBytes(h.ComputeHash(encIvKey), mac))
                    throw new CryptographicException("Invalid password or corrupted data");
            }

            byte[] ivKey;
            using (Aes aes1 = createAes(key1, iv1))
            using (ICryptoTransform dec = aes1.CreateDecryptor())
            {
                ivKey = dec.TransformFinalBlock(encIvKey, 0, encIvKey.Length);
            }
            byte[] iv2 = new byte[BLOCK];
            byte[] key2 = new byte[32];
            Array.Copy(ivKey, iv2, 16);
            Array.Copy(ivKey, 16, key2, 0, 32);

            aes = createAes(key2, iv2);
            transform = aes.CreateDecryptor();
            hmac = new HMACSHA256(key2);
            inBuf = new byte[CHUNK + TRAILER];
            if (cipherLeft == 0)
                decryptChunk();                                 // empty entry: read its end now
        }

        private static bool sameBytes(byte[] a, byte[] b)
        {
            if (a.Length != b.Length)
                return false;
            int diff = 0;
            for (int i = 0; i < a.Length; i++)
                diff |= a[i] ^ b[i];
            return diff == 0;
        }

        public override bool CanRead
        {
            get { return !disposed && mode == OperationMode.Decrypt; }
        }

        public override bool CanWrite
        {
            get { return !disposed && mode == OperationMode.Encrypt; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { return position; }
            set { throw new NotSupportedException(); }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Flush()
        {
            if (mode == OperationMode.Encrypt && !disposed)
                stream.Flush();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (mode != OperationMode.Encrypt)
                throw new NotSupportedException("The stream is open for decryption");
            if (disposed || finished)
                throw new InvalidOperationException("The stream is already finished");
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (offset < 0 || count < 0 || offset + count > buffer.Length)
                throw new ArgumentOutOfRangeException("count");

            position += count;

            if (pendingCount > 0)
            {
                int take = Math.Min(BLOCK - pendingCount, count);
                Array.Copy(buffer, offset, pending, pendingCount, take);
                pendingCount += take;
                offset += take;
                count -= take;
                if (pendingCount < BLOCK)
                    return;
                writeBlocks(pending, 0, BLOCK);
                pendingCount = 0;
            }

            int whole = count - count % BLOCK;
            while (whole > 0)
            {
                int n = Math.Min(whole, CHUNK);
                writeBlocks(buffer, offset, n);
                offset += n;
                count -= n;
                whole -= n;
            }

            Array.Copy(buffer, offset, pending, 0, count);
            pendingCount = count;
        }

        private void writeBlocks(byte[] buffer, int offset, int count)
        {
            byte[] cipher = new byte[count];
            transform.TransformBlock(buffer, offset, count, cipher, 0);
            hmac.TransformBlock(cipher, 0, count, null, 0);
            stream.Write(cipher, 0, count);
            cipherLength += count;
        }

        /// <summary>
        /// Writes the last block, the length modulo 16 and the HMAC. In entry mode it also fills in
        /// the entry length in the header and leaves the inner stream at the end of the entry.
        /// </summary>
        public void FlushFinalBlock()
        {
            if (mode != OperationMode.Encrypt || finished)
                return;
            finished = true;

            int lastCount = pendingCount;
            if (pendingCount > 0)
            {
                byte pad = (byte)(BLOCK - pendingCount);
                for (int i = pendingCount; i < BLOCK; i++)
                    pending[i] = pad;
                writeBlocks(pending, 0, BLOCK);
                pendingCount = 0;
            }

            hmac.TransformFinalBlock(new byte[0], 0, 0);
            byte[] trailer = new byte[TRAILER];
            trailer[0] = (byte)lastCount;
            Array.Copy(hmac.Hash, 0, trailer, 1, 32);
            stream.Write(trailer, 0, trailer.Length);

            if (lengthFieldPos >= 0)
            {
                long end = stream.Position;
                byte[] field = new byte[8];
                for (int i = 0; i < 8; i++)
                    field[i] = (byte)(cipherLength >> (56 - 8 * i));
                stream.Seek(lengthFieldPos, SeekOrigin.Begin);
                stream.Write(field, 0, field.Length);
                stream.Seek(end, SeekOrigin.Begin);
            }
            stream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (mode != OperationMode.Decrypt)
                throw new NotSupportedException("The stream is open for encryption");
            if (disposed)
                throw new ObjectDisposedException("SharpAESCrypt");
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (offset < 0 || count < 0 || offset + count > buffer.Length)
                throw new ArgumentOutOfRangeException("count");

            int done = 0;
            while (done < count)
            {
                if (plainPos == plainCount)
                {
                    if (finished || !decryptChunk())
                        break;
                    continue;
                }
                int n = Math.Min(count - done, plainCount - plainPos);
                Array.Copy(plainBuf, plainPos, buffer, offset + done, n);
                plainPos += n;
                done += n;
            }
            position += done;
            return done;
        }

        // Decrypts the next run of data into plainBuf; false once the data has ended.
        private bool decryptChunk()
        {
            int cipherCount;
            bool last;
            byte[] trailer = new byte[TRAILER];

            if (cipherLeft >= 0)
            {
                // the header gives the length: read exactly to the end of the entry
                cipherCount = (int)Math.Min(cipherLeft, CHUNK);
                if (cipherCount % BLOCK != 0)
                    throw new InvalidDataException("Bad encrypted length");
                readExact(inBuf, 0, cipherCount);
                cipherLeft -= cipherCount;
                last = cipherLeft == 0;
                if (last)
                    readExact(trailer, 0, TRAILER);
            }
            else
            {
                // the data ends 33 bytes before the inner stream ends
                bool end = false;
                while (inCount < inBuf.Length)
                {
                    int read = stream.Read(inBuf, inCount, inBuf.Length - inCount);
                    if (read <= 0)
                    {
                        end = true;
                        break;
                    }
                    inCount += read;
                }
                if (end)
                {
                    cipherCount = inCount - TRAILER;
                    if (cipherCount < 0 || cipherCount % BLOCK != 0)
                        throw new InvalidDataException("The encrypted stream ends too early");
                    Array.Copy(inBuf, cipherCount, trailer, 0, TRAILER);
                    last = true;
                }
                else
                {
                    cipherCount = (inCount - TRAILER) / BLOCK * BLOCK;
                    last = false;
                }
            }

            if (plainBuf.Length < cipherCount)
                plainBuf = new byte[cipherCount];
            if (cipherCount > 0)
            {
                hmac.TransformBlock(inBuf, 0, cipherCount, null, 0);
                transform.TransformBlock(inBuf, 0, cipherCount, plainBuf, 0);
            }
            plainPos = 0;
            plainCount = cipherCount;

            if (cipherLeft < 0)
            {
                inCount -= last ? inCount : cipherCount;
                Array.Copy(inBuf, cipherCount, inBuf, 0, inCount);
            }

            if (last)
            {
                finished = true;
                hmac.TransformFinalBlock(new byte[0], 0, 0);
                byte[] mac = new byte[32];
                Array.Copy(trailer, 1, mac, 0, 32);
                if (!sameBytes(hmac.Hash, mac))
                    throw new CryptographicException("Invalid HMAC: the data is corrupted");
                int lastCount = trailer[0] & 0x0F;
                if (lastCount != 0)
                {
                    if (cipherCount == 0)
                        throw new InvalidDataException("Bad length of the last block");
                    plainCount -= BLOCK - lastCount;
                }
            }
            return plainCount > 0 || !last;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                try
                {
                    if (mode == OperationMode.Encrypt)
                        FlushFinalBlock();
                }
                finally
                {
                    disposed = true;
                    if (transform != null)
                        transform.Dispose();
                    if (aes != null)
                        aes.Dispose();
                    if (hmac != null)
                        hmac.Dispose();
                    if (!entryMode)
                        stream.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
