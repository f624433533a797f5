// The areas of the maps (towns, houses, fields); saved and cast from data as ints.
public enum GameAreaType
{
    Undefined,
    FI_F1_A1, FI_T1, FI_T1_H1_L1, FI_T1_H3_L1, FI_T1_H4_L1, FI_T1_H6_L1, FI_T1_H9_L1, FI_T1_H10_L1,
    FI_T2, FI_T2_H1_L1, FI_T2_H2_L1, FI_T2_H3_L1,
    FT_T1, FT_T1_H1_L1, FT_T1_H3_L1, FT_T1_H4_L1, FT_T1_H8_L1, FT_T1_H8_L4, FT_T1_H8_L5, FT_T1_H8_L6, FT_T1_H8_L7,
    MA_T1, MA_T1_H1_L1, MA_T1_H1_L2, MA_T1_H2_L1, MA_T1_H4_L1, MA_T1_H5_L1, MA_T1_H8_L1,
    // the Nami cave's areas are the ints 100, 105, 110 and 115 (NamiCaveDailyBattle); the others keep their places
    NM_F1_A1 = 100, PS_F1_A1 = 30, PS_F3_A1,
    SO_F1_A1, SO_F2_A1, SO_HI_H1_L2, SO_HI_T1, SO_T1, SO_T1_H2_L2, SO_T1_H6_L2, SO_T1_H7_L1,
    TH_T1, TH_T1_H1_L1, TH_T1_H2_L1,
    WA_T1, WA_T1_H4_L1,
    WI_F1_A1, WI_F1_A2, WI_T1, WI_T1_H2_L1, WI_T1_H3_L1, WI_T2, WI_T2_H2_L1, WI_T2_H5_L1,
    WO_F1_A1, WO_F2_A1, WO_F3_A1, WO_F4_A1, WO_F5_A1, WO_T1, WO_T1_H4_L1, WO_T1_H4_L2, WO_T2, WO_T2_H3_L1, WO_T2_H4_L1,
    WO_T3, WO_T3_H2_L1, WO_T3_H9_L1,
    WZ_F1_A1, WZ_F2_A1, WZ_F3_A1, WZ_F4_A1, WZ_F5_A1, WZ_F6_A1
}
