/*
 * Command-line entry point that passes the first argument, a directory, to the editor's batch
 * import and returns its result as the exit code.
 */
namespace Eltador.CustomAssetBatchImporter
{
    public static class CustomAssetBatchImporter
    {
        [System.STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                System.Console.Error.WriteLine("A directory must be provided.");
                return -1;
            }
			
			try
			{
            // Only args[0] is used; any exception maps to -1, like a missing argument.
            return Eltador.CustomAssetEditor.App.RunCommandLineBatchImport(args[0]);
			}
			catch (System.Exception e)
			{
				System.Console.Error.WriteLine(e.ToString());
				return -1;
			}
        }
    }
}
