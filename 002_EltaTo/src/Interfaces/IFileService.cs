/*
 * Platform file access for shared code: temp paths, string reads and writes, and deletion.
 */
using System.Threading.Tasks;

namespace EltaTo.Interfaces
{
	public interface IFileService
	{
		string GetTempFilePath(string fileName);
		bool Save(string content, string path);
		string Get(string path);

		Task<bool> SaveAsync(string content, string path);
		Task<string> GetAsync(string path);

		bool Delete(string fileName);
		bool DeleteDirectory(string directoryName);
	}
}
