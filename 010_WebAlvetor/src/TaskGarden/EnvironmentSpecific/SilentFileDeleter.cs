/*
 * Forwards file deletion unchanged to the Windows SilentFileDeleter implementation.
 */
namespace WebAlvetor.TaskGarden.EnvironmentSpecific
{
	static class SilentFileDeleter
	{
		public static void Delete(string fileName)
		{
			WebAlvetor.TaskGarden.Windows.SilentFileDeleter.Delete(fileName);
		}
	}
}
