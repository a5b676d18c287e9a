{
  "name": "Default",
  "settings": {
    "height": 174,
    "gender": 0,
    "r_mech": 9,
    "frc_mod": 1.0,
    "pt_motiv": 0,
    "otis_mod": 0,
    "xm": 0
  },
  "chapters": [
    { "sChapter": "Baseline", "settings": {} }
  ]
}
