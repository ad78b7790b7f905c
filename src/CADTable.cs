/*
 * Holds a named table of the drawing. The group code 2 value names the table, and a recognised
 * name makes the table register itself on the converter for line types, layers, styles, block
 * records or dimension styles.
 */
using System;

namespace CADImport{
/************************* TCADTable **************************/
	public class CADTable : CADGroup {
		public string name;
		public CADTable(){
			this.name = "";
			this.complex = true;
		}
		public override void ReadProperty(CADConverter AConverter){
			if (AConverter.code == 2){
				this.name = AConverter.fValue;
				this.name = this.name.ToUpper();				
				if (this.name == "LTYPE")
					AConverter.lTypes = this;
				if (this.name == "LAYER")
					AConverter.layers = this;
				if (this.name == "STYLE")
					AConverter.styles = this;
				if (this.name == "BLOCK_RECORD")
					AConverter.blockRecords = this;
				if (this.name == "DIMSTYLE")
					AConverter.dimStyles = this;
			}
		}
		public override bool AddEntity(CADEntity E){
			bool result;
			// A sequence-end marker closes the table rather than belonging to it, so it is refused
			// and false tells the caller it was not stored.
			result = ! (E is CADSeqend);
			if (result)
				this.entities.Add(E);
			return result;
		}
		public override string EntName(){
			string result;
			result = this.name;
			if (result == "")
				result = base.EntName();
			return result;
		}
    }
}
