/*
 * Named group that SefDocument stores under GetName, with three lists: items, element references
 * appended by AddElementRef, and text notes appended by AddNote. Only references and notes have
 * adder methods here.
 */
namespace DataAccess
{




	internal sealed class ElementGroup : BaseCommand
	{
		public ElementGroup()
		{
		}
		public ElementGroup(string name)
		{
			this.name = name;
		}
		public string GetName()
		{
			return name;
		}
		public ObjectList3 GetItems()
		{
			return items;
		}
		public ObjectList3 GetElementRefs()
		{
			return elementRefs;
		}
		public ObjectList3 GetNotes()
		{
			return notes;
		}
		public void AddElementRef(ElementReference elementRef)
		{
			elementRefs.Add((object) elementRef);
		}
		public void AddNote(string note)
		{
			notes.Add((object) note);
		}
		private string name = "";
		private ObjectList3 items = new ObjectList3();
		private ObjectList3 elementRefs = new ObjectList3();
		private ObjectList3 notes = new ObjectList3();
	}
}
