/*
 * Drives the multi-part download Job against a local HTTP server whose store path maps to the
 * warehouse folder. Each test writes or names a file there, starts a Job with five workers,
 * records what its events report, and polls IsCompleted before checking the file, the error flag
 * and the event order.
 */
using System;
using System.IO;
using System.Threading;
using UFIDA.U8.Pub.UFWebDownloader;
using UFIDA.U8.Pub.WebFileLoader;
using Xunit;

namespace Spus.Tests
{
	// The downloader stand-in, driven as DownProgress drives it, against nginx serving the patch store.
	public class DownloaderTests
	{
		const string Store = "http://127.0.0.1:8090/UfidaSpusWarehouse/";

		static string Served(string name, int size)
		{
			// Seeding Random with the size gives the same bytes for the same size, and 300 KB plus
			// 7 does not split evenly across five workers.
			byte[] data = new byte[size];
			new Random(size).NextBytes(data);
			File.WriteAllBytes(TestEnv.Warehouse + "/" + name, data);
			return Store + name;
		}

		static void WaitFor(Job job)
		{
			// The poll waits up to 300 × 100 ms, that is 30 seconds; the extra 200 ms gives
			// handlers raised around completion time to run.
			for (int i = 0; i < 300 && !job.IsCompleted; i++)
				Thread.Sleep(100);
			Thread.Sleep(200);
		}

		[Fact]
		public void FileArrivesWholeWithFiveWorkers()
		{
			string url = Served("download-test.bin", 300 * 1024 + 7);
			string local = Path.GetTempFileName();
			Job job = new Job(url, local, 5, new WebEnvironment());
			int rate = 0;
			bool completed = false;
			job.Progress += (s, e) => { rate = Math.Max(rate, e.rate); Assert.Equal(300 * 1024 + 7, e.length); };
			job.Completed += (s, e) => completed = job.IsCompleted;
			job.Start();
			WaitFor(job);

			Assert.True(completed);
			Assert.False(job.HasException);
			// The highest rate seen must reach exactly 100, so rate works as a percentage.
			Assert.Equal(100, rate);
			Assert.Equal(File.ReadAllBytes(TestEnv.Warehouse + "/download-test.bin"), File.ReadAllBytes(local));
			File.Delete(local);
		}

		[Fact]
		public void MissingFileRaisesErrorThenCompleted()
		{
			string local = Path.GetTempFileName();
			Job job = new Job(Store + "no-such-patch.msi", local, 5, new WebEnvironment());
			string order = "";
			// The order string shows that the error, carrying the 404 status, is raised before
			// Completed.
			job.ExceptionError += (s, e) => order += "error:" + e.message.Contains("404") + ";";
			job.Completed += (s, e) => order += "completed";
			job.Start();
			WaitFor(job);

			Assert.Equal("error:True;completed", order);
			Assert.True(job.HasException);
			File.Delete(local);
		}

		[Fact]
		public void CancelStopsPartWay()
		{
			string url = Served("download-big.bin", 40 * 1024 * 1024);
			string local = Path.GetTempFileName();
			Job job = new Job(url, local, 5, new WebEnvironment());
			int rate = 0;
			bool completed = false;
			// Cancelling from the first progress event must stop the 40 MB file with Completed
			// never raised, IsCompleted true and the rate no higher than 50.
			job.Progress += (s, e) => { rate = Math.Max(rate, e.rate); job.Cancel(); };
			job.Completed += (s, e) => completed = true;
			job.Start();
			WaitFor(job);

			Assert.True(job.IsCompleted);
			Assert.False(completed);
			Assert.InRange(rate, 0, 50);
			File.Delete(local);
			File.Delete(TestEnv.Warehouse + "/download-big.bin");
		}
	}
}
