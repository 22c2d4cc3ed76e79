/*
 * Declares three enums in the MoveScripts namespace: TileKind, with 213 variants stored as ushort,
 * and the int-backed Phase2 and Facing2. None of the members is given a value, so each one's
 * number equals its position in the list. For example, Variant0 is 0, Variant212 is 212,
 * Phase2.Value2 is 2 and Facing2.Value3 is 3.
 */
using Godot;
using TorvaNo.UI;

namespace MoveScripts;

/// <summary>
/// Backed by ushort, so each value takes two bytes and may go up to 65535. A member added after
/// Variant212 becomes 213. A member inserted earlier shifts every later number, which changes the
/// meaning of any TileKind value already saved or sent as a plain integer.
/// </summary>
public enum TileKind : ushort
{
    Variant0, Variant1, Variant2, Variant3, Variant4, Variant5, Variant6, Variant7, Variant8, Variant9,
    Variant10, Variant11, Variant12, Variant13, Variant14, Variant15, Variant16, Variant17, Variant18, Variant19,
    Variant20, Variant21, Variant22, Variant23, Variant24, Variant25, Variant26, Variant27, Variant28, Variant29,
    Variant30, Variant31, Variant32, Variant33, Variant34, Variant35, Variant36, Variant37, Variant38, Variant39,
    Variant40, Variant41, Variant42, Variant43, Variant44, Variant45, Variant46, Variant47, Variant48, Variant49,
    Variant50, Variant51, Variant52, Variant53, Variant54, Variant55, Variant56, Variant57, Variant58, Variant59,
    Variant60, Variant61, Variant62, Variant63, Variant64, Variant65, Variant66, Variant67, Variant68, Variant69,
    Variant70, Variant71, Variant72, Variant73, Variant74, Variant75, Variant76, Variant77, Variant78, Variant79,
    Variant80, Variant81, Variant82, Variant83, Variant84, Variant85, Variant86, Variant87, Variant88, Variant89,
    Variant90, Variant91, Variant92, Variant93, Variant94, Variant95, Variant96, Variant97, Variant98, Variant99,
    Variant100, Variant101, Variant102, Variant103, Variant104, Variant105, Variant106, Variant107, Variant108, Variant109,
    Variant110, Variant111, Variant112, Variant113, Variant114, Variant115, Variant116, Variant117, Variant118, Variant119,
    Variant120, Variant121, Variant122, Variant123, Variant124, Variant125, Variant126, Variant127, Variant128, Variant129,
    Variant130, Variant131, Variant132, Variant133, Variant134, Variant135, Variant136, Variant137, Variant138, Variant139,
    Variant140, Variant141, Variant142, Variant143, Variant144, Variant145, Variant146, Variant147, Variant148, Variant149,
    Variant150, Variant151, Variant152, Variant153, Variant154, Variant155, Variant156, Variant157, Variant158, Variant159,
    Variant160, Variant161, Variant162, Variant163, Variant164, Variant165, Variant166, Variant167, Variant168, Variant169,
    Variant170, Variant171, Variant172, Variant173, Variant174, Variant175, Variant176, Variant177, Variant178, Variant179,
    Variant180, Variant181, Variant182, Variant183, Variant184, Variant185, Variant186, Variant187, Variant188, Variant189,
    Variant190, Variant191, Variant192, Variant193, Variant194, Variant195, Variant196, Variant197, Variant198, Variant199,
    Variant200, Variant201, Variant202, Variant203, Variant204, Variant205, Variant206, Variant207, Variant208, Variant209,
    Variant210, Variant211, Variant212
}

/// <summary>
/// Runs from 0 to 2, and default(Phase2) is Value0.
/// </summary>
public enum Phase2 : int { Value0, Value1, Value2 }
/// <summary>
/// Runs from 0 to 3. Casting an int outside that range to Facing2 does not throw; it yields an
/// unnamed value that matches no member.
/// </summary>
public enum Facing2 : int { Value0, Value1, Value2, Value3 }
