/*
 * Runs the form only if its constructor did not already close it.
 */
namespace Boîte_à_Meuh
{
	using System; 
	using System.Windows.Forms; 

	static class Program
	{
        [MTAThread]
		static void Main()
		{	
			//Start Form
			BAM bam = new BAM();
			if(!bam.IsDisposed)
			{
				Application.Run(bam); 
			}
		}
	}
}
