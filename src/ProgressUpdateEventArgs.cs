using System;

namespace Agilent.TMFramework
{
	/// <summary>
	/// Handles a progress report of a long operation.
	/// </summary>
	public delegate void ProgressUpdateEventHandler(object sender, ProgressUpdateEventArgs e);

	/// <summary>
	/// A progress report: what the operation is doing, and how much of it is done.
	/// </summary>
	public class ProgressUpdateEventArgs : EventArgs
	{
		private string m_message;
		private int m_percentComplete;

		public ProgressUpdateEventArgs(string message, int percentComplete)
		{
			m_message = message;
			m_percentComplete = percentComplete;
		}

		/// <summary>What the operation is doing.</summary>
		public string Message { get { return m_message; } }

		/// <summary>How much of the operation is done, 0 to 100.</summary>
		public int PercentComplete { get { return m_percentComplete; } }
	}
}
