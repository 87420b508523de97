// The function panel file (.fp) layout that VppFpParser reads.
//
// The binary layout in which LabWindows/CVI saves function panels is not available here, so a
// driver's .fp file is read in this plain-text layout, which carries the same content: the
// function tree, one panel per driver function, and the panels' controls with their help.
//
// One statement a line. Blank lines and lines whose first non-blank character is ';' are skipped.
// Words are separated by blanks; a label is a double-quoted string, in which "" stands for ".
//
//   root "<driver name>"          the function tree's root node; a help block after it is the
//                                 driver's overall help
//   class "<class name>"          a class node of the tree
//   function "<name>" <C name>    a function node of the tree, naming its panel by the C name
//   panel <C name>                the panel of the header's function of that name; a help block
//                                 after it is the function's help
//   control <n> <kind> "<label>"  a control of the current panel; n is the position of the
//                                 parameter it sets (1 = first parameter, 0 = the return value),
//                                 kind one of input, output, numeric, ring, binary, return; a help
//                                 block after it is the control's help
//   item "<label>" <value>        an item of the last ring or binary control; the value is a
//                                 number, a quoted string or the name of a #define of the header
//   help                          starts a help block: every following line, as written, up to a
//                                 line holding only "."
//
// Example:
//
//   root "Stand-in DMM"
//   help
//   Driver for a simulated digital multimeter.
//   .
//   class "Measurement"
//   function "Read" sdmm_read
//   panel sdmm_read
//   help
//   Reads one value.
//   .
//   control 1 input "Instrument Handle"
//   control 2 output "Reading"

using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// Reads a driver's function panel file (layout at the top of this file) into its library:
	/// the function tree, and each panel attached to the header's function of its name.
	/// </summary>
	internal class VppFpParser
	{
		private static readonly Regex s_word = new Regex("\"(?:[^\"]|\"\")*\"|\\S+");
		private static readonly string[] s_controlKinds = { "input", "output", "numeric", "ring", "binary", "return" };

		private VppLibrary m_library;
		private string m_fileName;

		internal VppFpParser(VppLibrary library, string fileName)
		{
			m_library = library;
			m_fileName = fileName;
		}

		/// <summary>
		/// The control of panel that sets the parameter at position (1 = first), or null.
		/// </summary>
		internal static VppFpControl ControlForParameterNumber(int position, VppFpPanel panel)
		{
			foreach (VppFpControl control in panel.Controls)
			{
				if (control.Number == position)
					return control;
			}
			return null;
		}

		/// <summary>
		/// Reads the file. A panel for a function the header lacks is logged and skipped.
		/// </summary>
		/// <exception cref="VxipnpParseFpFileException">The file cannot be read, a line is
		/// malformed, or (unless duplicateControlNamesAllowed) a panel has two controls of one
		/// name.</exception>
		internal void Parse(TextWriter log, bool duplicateControlNamesAllowed)
		{
			string[] lines;
			try
			{
				lines = File.ReadAllLines(m_fileName);
			}
			catch (Exception e)
			{
				throw Fail(log, "Fp_CannotReadFile", m_fileName, e.Message);
			}

			foreach (VppFunction func in m_library.VppFunctions)
				func.FpPanel = null;

			ArrayList treeNodes = new ArrayList();
			VppFpPanel panel = null;
			VppFpControl control = null;
			object helpTarget = null;
			int numPanels = 0;

			for (int ndx = 0; ndx < lines.Length; ndx++)
			{
				string line = lines[ndx].Trim();
				if (line.Length == 0 || line[0] == ';')
					continue;

				MatchCollection words = s_word.Matches(line);
				string keyword = words[0].Value;
				bool wellFormed = true;

				if (keyword == "help" && words.Count == 1 && helpTarget != null)
				{
					StringBuilder help = new StringBuilder();
					int helpLine = ndx + 1;
					while (++ndx < lines.Length && lines[ndx].Trim() != ".")
						help.Append(help.Length > 0 ? "\n" : "").Append(lines[ndx].TrimEnd());
					if (ndx == lines.Length)
						throw Fail(log, "Fp_MalformedLine", m_fileName, helpLine, line);

					if (helpTarget is VppFpTreeNodeRoot)
						((VppFpTreeNodeRoot) helpTarget).HelpText = help.ToString();
					else if (helpTarget is VppFpPanel)
						((VppFpPanel) helpTarget).HelpText = help.ToString();
					else
						((VppFpControl) helpTarget).HelpText = help.ToString();
					helpTarget = null;
				}
				else if (keyword == "root" && words.Count == 2 && IsQuoted(words[1]))
				{
					VppFpTreeNodeRoot root = new VppFpTreeNodeRoot(Unquote(words[1]));
					treeNodes.Add(root);
					helpTarget = root;
				}
				else if (keyword == "class" && words.Count == 2 && IsQuoted(words[1]))
				{
					treeNodes.Add(new VppFpTreeNode(Unquote(words[1]), null));
					helpTarget = null;
				}
				else if (keyword == "function" && words.Count == 3 && IsQuoted(words[1]))
				{
					treeNodes.Add(new VppFpTreeNode(Unquote(words[1]), words[2].Value));
					helpTarget = null;
				}
				else if (keyword == "panel" && words.Count == 2)
				{
					panel = new VppFpPanel(words[1].Value, numPanels++);
					control = null;
					helpTarget = panel;
					VppFunction func = m_library.FunctionNamed(panel.Name);
					if (func == null)
						log.WriteLine(VppParameter.Rm.GetString("Fp_PanelWithoutFunction"), panel.Name, m_fileName);
					else
						func.FpPanel = panel;
				}
				else if (keyword == "control" && words.Count == 4 && panel != null && IsQuoted(words[3])
					&& Array.IndexOf(s_controlKinds, words[2].Value) >= 0)
				{
					int number;
					wellFormed = Int32.TryParse(words[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out number);
					control = new VppFpControl(number, words[2].Value, Unquote(words[3]));
					foreach (VppFpControl other in panel.Controls)
					{
						if (other.Number == number)
							wellFormed = false;
						if (!duplicateControlNamesAllowed && other.Label == control.Label)
							throw Fail(log, "Fp_DuplicateControlName", m_fileName, ndx + 1, panel.Name, control.Label);
					}
					panel.Controls.Add(control);
					helpTarget = control;
				}
				else if (keyword == "item" && words.Count == 3 && IsQuoted(words[1]) && control != null
					&& (control.Kind == "ring" || control.Kind == "binary"))
				{
					control.ItemLabels.Add(Unquote(words[1]));
					control.ItemValues.Add(words[2].Value);
				}
				else
				{
					wellFormed = false;
				}

				if (!wellFormed)
					throw Fail(log, "Fp_MalformedLine", m_fileName, ndx + 1, line);
			}

			m_library.FpFunctionTreeHeader = new VppFpTreeHeader(
				(VppFpTreeNode[]) treeNodes.ToArray(typeof(VppFpTreeNode)));
			log.WriteLine(VppParameter.Rm.GetString("Fp_Summary"), m_fileName, numPanels, treeNodes.Count);
		}

		private VxipnpParseFpFileException Fail(TextWriter log, string resxName, params object[] args)
		{
			string message = String.Format(VppParameter.Rm.GetString(resxName), args);
			log.WriteLine(message);
			return new VxipnpParseFpFileException(message, m_fileName);
		}

		private static bool IsQuoted(Match word)
		{
			return word.Value.Length > 1 && word.Value[0] == '"';
		}

		private static string Unquote(Match word)
		{
			return word.Value.Substring(1, word.Value.Length - 2).Replace("\"\"", "\"");
		}
	}

	/// <summary>
	/// The panel of one driver function.
	/// </summary>
	internal class VppFpPanel
	{
		private string m_name;
		private int m_position;
		private string m_helpText;
		private bool m_includeInTarget = true;
		private ArrayList m_controls = new ArrayList();

		internal VppFpPanel(string name, int position)
		{
			m_name = name;
			m_position = position;
		}

		/// <summary>The C name of the panel's function.</summary>
		internal string Name { get { return m_name; } }

		/// <summary>The panel's place among the file's panels, from 0.</summary>
		internal int Position { get { return m_position; } }

		/// <summary>The function's help, or null.</summary>
		internal string HelpText
		{
			get { return m_helpText; }
			set { m_helpText = value; }
		}

		internal bool IncludeInTarget
		{
			get { return m_includeInTarget; }
			set { m_includeInTarget = value; }
		}

		/// <summary>The panel's controls (VppFpControl).</summary>
		internal ArrayList Controls { get { return m_controls; } }
	}

	/// <summary>
	/// A control of a panel: the parameter it sets, its kind, label, help and items.
	/// </summary>
	internal class VppFpControl
	{
		private int m_number;
		private string m_kind;
		private string m_label;
		private string m_helpText;
		private ArrayList m_itemLabels = new ArrayList();
		private ArrayList m_itemValues = new ArrayList();

		internal VppFpControl(int number, string kind, string label)
		{
			m_number = number;
			m_kind = kind;
			m_label = label;
		}

		/// <summary>The position of the parameter it sets (1 = first, 0 = return value).</summary>
		internal int Number { get { return m_number; } }

		/// <summary>input, output, numeric, ring, binary or return.</summary>
		internal string Kind { get { return m_kind; } }

		internal string Label { get { return m_label; } }

		/// <summary>The control's help, or null.</summary>
		internal string HelpText
		{
			get { return m_helpText; }
			set { m_helpText = value; }
		}

		/// <summary>The labels of a ring or binary control's items.</summary>
		internal ArrayList ItemLabels { get { return m_itemLabels; } }

		/// <summary>The items' values as written: a number, a quoted string or a #define name.</summary>
		internal ArrayList ItemValues { get { return m_itemValues; } }
	}

	/// <summary>
	/// A node of the function tree: a class node, or a function node naming its panel.
	/// </summary>
	internal class VppFpTreeNode
	{
		private string m_name;
		private string m_panelName;

		internal VppFpTreeNode(string name, string panelName)
		{
			m_name = name;
			m_panelName = panelName;
		}

		internal string Name { get { return m_name; } }

		/// <summary>The C name of a function node's panel; null for other nodes.</summary>
		internal string PanelName { get { return m_panelName; } }
	}

	/// <summary>
	/// The root node of the function tree, with the driver's help.
	/// </summary>
	internal class VppFpTreeNodeRoot : VppFpTreeNode
	{
		private string m_helpText;

		internal VppFpTreeNodeRoot(string name)
			: base(name, null)
		{
		}

		internal string HelpText
		{
			get { return m_helpText; }
			set { m_helpText = value; }
		}
	}

	/// <summary>
	/// The function tree: its nodes in file order, the root first.
	/// </summary>
	internal class VppFpTreeHeader
	{
		private VppFpTreeNode[] m_treeNodes;

		internal VppFpTreeHeader(VppFpTreeNode[] treeNodes)
		{
			m_treeNodes = treeNodes;
		}

		internal VppFpTreeNode[] TreeNodes { get { return m_treeNodes; } }

		internal int NumNodes { get { return m_treeNodes.Length; } }
	}
}
