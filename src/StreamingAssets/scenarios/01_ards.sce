{
  "name": "ARDS",
  "settings": {
    "height": 164,
    "gender": 1,
    "r_mech": 10
  },
  "chapters": [
    { "sChapter": "Mild", "settings": { "frc_mod": 0.7 } },
    { "sChapter": "Moderate", "settings": { "frc_mod": 0.5, "xm": 0.1 } },
    { "sChapter": "Severe", "settings": { "frc_mod": 0.35, "r_mech": 12, "xm": 0.2 } }
  ]
}
