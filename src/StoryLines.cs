/*
 * Maps a story segment id to the lines of narration for it. Ids 0 to 7 each have their own lines,
 * and any other id gets a one-line fallback.
 */
namespace Ixmetix {

    internal static class StoryLines {
        /// <summary>
        /// Every call builds a new array, so a caller may change the result without affecting later
        /// calls.
        /// </summary>
        public static string[] GetLines(int id) {
            switch (id) {
                // Id 0 has three lines. Ids 1 to 6 have two lines each, and id 7 has four.
                case 0:
                    return new string[] {
                        "V Zememorí sa dejú čudné veci.",
                        "Draci útočia na Západné diaľavy. Jedine Tehanu - dračica v ľudskej podobe, môže zistiť, prečo.",
                        "Kráľ Lebannen ju preto požiadal o pomoc a ona sa aj so svojimi rodičmi vydala priamo na miesto."
                    };

                case 1:
                    return new string[] {
                        "Dozvedieť sa akékoľvek informácie je, ako sa ukázalo, veľký problém.",
                        "Títo draci zabudli svoju reč. Naši hrdinovia sa budú musieť prepracovať ďalej, aby zistili, čo sa deje"
                    };

                case 2:
                    return new string[] {
                        "Aj napriek tomu, že draci celkom systematicky poničili úrodu a ľudské obydlia, straty na životoch, dá sa povedať, nie sú.",
                        "Ich cieľ je teda zjavne iný a treba ho vypátrať."
                    };

                case 3:
                    // The trailing comma after the last string adds no element, so this id still
                    // has two lines.
                    return new string[] {
                        "Draci útočia na západné ostrovy s jasným cieľom - získať si časť Zememoria.",
                        "Podľa nich je to však fér - ľudia im totiž kedysi dávno vzali časť ich zeme, ohradili si ju a dnes ju nazývajú Suchá zem.",
                    };

                case 4:
                    return new string[] {
                        "Suchá zem, to je miesto, ktoré prví čarodejníci vyhradili pre svoje duše, aby mali kam ísť po smrti.",
                        "Je tam pusto a neprívetivo, hviezdy sú malé a nehybné, ľudské duše chodia po tejto zemi ako prízraky..."
                    };

                case 5:
                    return new string[] {
                        "Predtým, ako existovala Suchá zem duša po smrti splynula so svetom.",
                        "Dokonca niektoré východné národy, ako napríklad Kargovia, ku ktorým patrí aj Tenar sú na tom takto s posmrtným životom dodnes."
                    };

                case 6:
                    return new string[] {
                        "Kedysi neexistovali ani ľudia a ani draci - bol to jeden národ akýchsi drakoľudí.",
                        "Každý mal však iné ciele a tak nutne muselo dôjsť k ich oddeleniu."
                    };

                case 7:
                    return new string[] {
                        "Draci mali odísť na západ - do Inej zeme, zatiaľčo ľudia na východ - do Zememoria. Táto zmluva sa volala Vedurnan.",
                        "Po tom, čo sa Tehanu za výdatnej pomoci Geda a Tenar podarilo zistiť všetky tieto informácie, sa môže vrátiť späť ku kráľovi.",
                        "Situácia je jasná, no riešení je viacero - zmieriť sa so stratou časti Zememoria, keďže ľudia majú časť dračej zeme, alebo uvoľniť drakom Suchú zem a s dračím národom uzavrieť mier, alebo bojovať.",
                        "O tom, ako to celé dopadlo ale už rozpráva iný príbeh..."
                    };
                // Any id outside 0 to 7, negative ones included, returns this one-element array
                // rather than null or an exception. Callers therefore always get at least one
                // line.
                default:
                    return new string[] { "Xoď preč!" };
                 }
        }
    }
}
