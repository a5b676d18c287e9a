{
  "name": "COPD",
  "settings": {
    "height": 170,
    "gender": 0,
    "r_mech": 20,
    "frc_mod": 1.3,
    "pt_motiv": 5
  },
  "chapters": [
    { "sChapter": "Stable", "settings": {} },
    { "sChapter": "Exacerbation", "settings": { "r_mech": 30, "xm": 0.2, "otis_mod": 0.6 } },
    { "sChapter": "Tiring", "settings": { "pt_motiv": 2, "otis_mod": 1.2 } }
  ]
}
