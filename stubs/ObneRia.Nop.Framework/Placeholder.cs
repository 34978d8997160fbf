// Stand-in for the maker's framework libraries; filled in below.
namespace ObneRia.Nop.Framework;
