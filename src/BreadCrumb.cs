/*
 * A grid node for path search that holds a position, a cost that starts at int.MaxValue, flags for
 * the open and closed lists, and a link to its parent in next. Equality and hashing use only the
 * position, while CompareTo orders nodes by cost alone.
 */
using System;

namespace privalia {
	public class BreadCrumb : IComparable<BreadCrumb> {
		public int posX, posY;
		public int cost = int.MaxValue;
		public BreadCrumb next;
		public bool onClosedList;
		public bool onOpenList;
		public BreadCrumb(int x, int y) {
			posX = x;
			posY = y;
		}
		public BreadCrumb(int x, int y, BreadCrumb parent) {
			posX = x;
			posY = y;
			next = parent;
		}
		public override bool Equals(object obj) {
			if (!(obj is BreadCrumb)) {
				return false;
			}
			return ((BreadCrumb) obj).posX == posX && ((BreadCrumb) obj).posY == posY;
		}
		public bool Equals(BreadCrumb breadcrumb) {
			return breadcrumb.posX == posX && breadcrumb.posY == posY;
		}
		public override int GetHashCode() {
			return (posX + " " + posY).GetHashCode();
		}

		public int CompareTo(BreadCrumb other) {
			return cost.CompareTo(other.cost);
		}
	}
}
