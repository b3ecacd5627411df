/*
 * A SharpZipLib ZipOutputStream that skips writing the archive's closing central directory once
 * the supplied callback reports cancellation.
 */
using System;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace PridaRo.Utils
{
    internal sealed class CancelableZipOutputStream : ZipOutputStream
    {
        private readonly Func<bool> isCancellationRequested;

        public CancelableZipOutputStream(Stream output, Func<bool> isCancellationRequested) : base(output)
        {
            // A null callback is rejected at construction, so Finish can call it without a check.
            this.isCancellationRequested = isCancellationRequested ?? throw new ArgumentNullException(nameof(isCancellationRequested));
        }

        public override void Finish()
        {
            // The callback is checked at the moment Finish is called. When cancellation is
            // reported, the zip is left without its central directory.
            if (!isCancellationRequested()) base.Finish();
        }

        public override System.Threading.Tasks.Task FinishAsync(System.Threading.CancellationToken cancellationToken)
        {
            return isCancellationRequested() ? System.Threading.Tasks.Task.CompletedTask : base.FinishAsync(cancellationToken);
        }
    }
}
