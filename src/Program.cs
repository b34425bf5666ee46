namespace Boîte_à_Meuh
{
	using System; 
	using System.Windows.Forms; 

	static class Program
	{
        /// <summary>
        /// Runs the form's message loop until the form is closed.
        /// </summary>
        [MTAThread]
		static void Main()
		{	
			//Start Form
			Application.Run(new BAM()); 
		}
	}
}
