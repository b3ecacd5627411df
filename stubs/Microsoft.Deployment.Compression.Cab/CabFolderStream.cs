// Part of the stand-in for WiX DTF's cabinet reader: a read-only stream over one file's bytes inside a cabinet
// folder, decoding the folder's data blocks in order (stored, or MSZIP through MsZipInflater).
namespace Microsoft.Deployment.Compression.Cab;

internal sealed class CabFolderStream : Stream
{
    private readonly FileStream _cabinet;
    private readonly BinaryReader _reader;
    private readonly CabInfo.Folder _folder;
    private readonly MsZipInflater? _inflater;
    private readonly long _length;
    private long _toSkip;
    private long _position;
    private int _blocksRead;
    private byte[] _block = Array.Empty<byte>();
    private int _blockPos;

    public CabFolderStream(string cabinetPath, CabInfo.Folder folder, long offsetInFolder, long length)
    {
        _cabinet = File.OpenRead(cabinetPath);
        _reader = new BinaryReader(_cabinet);
        _folder = folder;
        _inflater = folder.CompressionType == 1 ? new MsZipInflater() : null;
        _toSkip = offsetInFolder;
        _length = length;
        _cabinet.Seek(folder.DataOffset, SeekOrigin.Begin);
    }

    /// <summary>Decodes the folder's next data block; false when the folder has no more.</summary>
    private bool NextBlock()
    {
        if (_blocksRead == _folder.DataBlocks)
            return false;
        _blocksRead++;
        _reader.ReadUInt32();                    // checksum
        int packed = _reader.ReadUInt16();
        int unpacked = _reader.ReadUInt16();
        _cabinet.Seek(_folder.DataReserve, SeekOrigin.Current);
        byte[] data = _reader.ReadBytes(packed);
        if (data.Length != packed)
            throw new EndOfStreamException("The cabinet ends inside a data block.");
        _block = _inflater is null ? data : _inflater.Inflate(data, unpacked);
        _blockPos = 0;
        return true;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        int total = 0;
        while (count > 0 && _position < _length)
        {
            if (_blockPos == _block.Length)
            {
                if (!NextBlock())
                    throw new EndOfStreamException("The cabinet folder ends before the file's data.");
                continue;
            }
            if (_toSkip > 0)
            {
                int skip = (int)Math.Min(_toSkip, _block.Length - _blockPos);
                _blockPos += skip;
                _toSkip -= skip;
                continue;
            }
            int n = (int)Math.Min(Math.Min(count, _block.Length - _blockPos), _length - _position);
            Buffer.BlockCopy(_block, _blockPos, buffer, offset, n);
            _blockPos += n;
            _position += n;
            offset += n;
            count -= n;
            total += n;
        }
        return total;
    }

    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override long Length => _length;
    public override long Position { get => _position; set => throw new NotSupportedException(); }
    public override void Flush() { }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            _cabinet.Dispose();
        base.Dispose(disposing);
    }
}
