using System.Collections.Generic;

namespace Reports {
	public sealed class TreeNode {
		public string Name { get; set; }
		public string Date { get; set; }
		private string firstValue, secondValue, thirdValue;
		private bool isFolder;
		private List<TreeNode> children;
		private List<TreeNode> extraChildren;

		public TreeNode(string s, string s2, string s3, string s4, string s5) {
			if(s5 != null) { SetThirdValue(s5); } else { SetThirdValue(null); }
			Name = s;
			Date = s4;
			SetFirstValue(s2);
			SetSecondValue(s3);
			SetIsFolder(false);
			Children = null;
			SetExtraChildren(null);
		}

		public TreeNode(string s, string s2, string s3, string s4) {
			if(s4 != null) { SetThirdValue(s4); } else { SetThirdValue(null); }
			Name = s;
			Date = s3;
			SetFirstValue(s2);
			SetSecondValue(null);
			SetIsFolder(false);
			Children = null;
			SetExtraChildren(null);
		}

		public TreeNode(string s, string s2, string s3) {
			if(s3 != null) { SetThirdValue(s3); } else { SetThirdValue(null); }
			Name = s;
			Date = s2;
			SetFirstValue(null);
			SetSecondValue(null);
			SetIsFolder(false);
			Children = null;
			SetExtraChildren(null);
		}

		public TreeNode(string s) : this(s, null) {
		}

		public TreeNode(string s, string s2) {
			if(s2 != null) { SetThirdValue(s2); } else { SetThirdValue(null); }
			Name = s;
			Date = null;
			SetFirstValue(null);
			SetSecondValue(null);
			SetIsFolder(true);
			Children = null;
			SetExtraChildren(null);
		}

		public string GetFirstValue() { return firstValue; }

		public void SetFirstValue(string s) { firstValue = s; }

		public string GetSecondValue() { return secondValue; }

		public void SetSecondValue(string s) { secondValue = s; }

		public string GetThirdValue() { return thirdValue; }

		public void SetThirdValue(string s) { thirdValue = s; }

		public bool GetIsFolder() { return isFolder; }

		public void SetIsFolder(bool b) { isFolder = b; }

		public List<TreeNode> Children {
			get { return children; }
			set { children = value; }
		}

		public List<TreeNode> GetExtraChildren() { return extraChildren; }

		public void SetExtraChildren(List<TreeNode> list) { extraChildren = list; }



		public string GetName() { return Name; }

		public void SetName(string s) { this.Name = s; }

		public string AssignSecondValue(string s) { SetSecondValue(s); return s; }

		public string GetDate() { return Date; }

		public string GetShortDate() {
			Formatter formatter = new Formatter();
			System.DateTime date = formatter.ParseDate(Date);
			return formatter.FormatDate(date);
		}

		public string GetLongDate() {
			Formatter formatter = new Formatter();
			System.DateTime date = formatter.ParseDate(Date);
			return formatter.ToDateText(date);
		}

		public string GetSortableDate() {
			Formatter formatter = new Formatter();
			System.DateTime date = formatter.ParseDate(Date);
			return formatter.nxn(date);
		}

		public string ReadThirdValue() { return thirdValue; }
		public string ReadFirstValue() { return firstValue; }
		public string ReadSecondValue() { return secondValue; }

		public string ReplaceDate(string s) { Date = s; return Date; }

		public bool ReadIsFolder() { return isFolder; }

		public List<TreeNode> GetChildren() { return Children; }

		public void SetChildren(List<TreeNode> list) { this.Children = list; }

		public List<TreeNode> ReadExtraChildren() { return GetExtraChildren(); }

		public void AssignExtraChildren(List<TreeNode> list) {
			this.SetExtraChildren(list);
		}
	}
}
