/*
 * Holds process-wide lookup tables that turn the numeric codes a field device uses into text
 * labels for engineering units, transfer functions, alarm choices, write protection, lock states,
 * variable families and classes, sensor wiring and types, manufacturers and on/off switches. Every
 * table is a public static mutable Dictionary filled by its field initializer when the class is
 * first touched, with Portuguese text as the default label. SetContext later overwrites part of
 * those labels in place with strings read from the app's Android resources. Lookups made before it
 * runs return the initializer text, and lookups after it return the resource text. Unit tables,
 * manufacturer tables, the short-address table and several subset tables are never touched by
 * SetContext and keep their initializer text in every locale.
 */
using Android.Content;
using System;
using System.Collections.Generic;

namespace SharpAndroidLogic
{
    /// <summary>
    /// Static, so there is exactly one copy of every table for the whole process and no instance to
    /// create or pass around. The field initializers run once, before first use of any member. A
    /// duplicate key in any one collection initializer makes Dictionary.Add throw, which surfaces
    /// as TypeInitializationException and leaves every table in the class unusable, not just the
    /// faulty one. Indexing a table with a code it lacks throws KeyNotFoundException, so code that
    /// reads values coming from a device should prefer TryGetValue or ContainsKey.
    /// </summary>
    public static class CommonTables
    {
        /// <summary>
        /// Complete unit table, covering every quantity in one flat dictionary. The comment headers
        /// group the keys by quantity, but that grouping exists only in the source text: nothing in
        /// the data tells which quantity a key belongs to, and the numbering does not follow the
        /// groups. For example, 39 sits under the electrical header while 38 sits under the
        /// derived-units header. Looking up 12 returns "kPa". Looking up 0 or 255 throws, because
        /// neither key is present. Labels use non-ASCII characters such as °, µ and Ω, so whatever
        /// renders them must support those characters.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodes = new Dictionary<byte, string>() {
            //Temperatura
            { 32, "°C" },
            { 33, "°F" },
            { 34, "°R" },
            { 35, "K" },
            //Pressão
            { 1, "inH2O (68°F)" },
            { 2, "inHg (0°C)" },
            { 3, "ftH2O(68°F)" },
            { 4, "mmH2O (68°F)" },
            { 5, "mmHg (0°C)" },
            { 6, "psi" },
            { 7, "bar" },
            { 8, "mbar" },
            { 9, "g/cm^2" },
            { 10, "kg/cm^2" },
            { 11, "Pa" },
            { 12, "kPa" },
            { 13, "torr" },
            { 14, "atm" },
            { 145, "inH2O (60°F)" },
            { 170, "cmH2O (4°C)" },
            { 171, "mH2O (4°C)" },
            { 172, "cmHg (0°C)" },
            { 173, "psf" },
            { 174, "hPa" },
            { 175, "psia" },
            { 176, "kg/m^2" },
            { 177, "ftH2O (4°C)" },
            { 178, "ftH2O (60°F)" },
            { 179, "mHg (0°C)" },
            { 237, "MPa" },
            { 238, "inH2O (4°C)" },
            { 239, "mmH2O(4°C)" },
            //Vazão Volumétrica
            { 15, "ft^3/min" },
            { 16, "gal/min" },
            { 17, "L/min" },
            { 18, "imp. gal/min" },
            { 19, "m^3/h" },
            { 22, "gal/s" },
            { 23, "mi gal/d" },
            { 24, "L/s" },
            { 25, "mi L/d" },
            { 26, "ft^3/s" },
            { 27, "ft^3/d" },
            { 28, "m^3/s" },
            { 29, "m^3/d" },
            { 30, "imp. gal/h" },
            { 31, "imp. gal/d" },
            { 121, "normal m^3/h" },
            { 122, "normal L/h" },
            { 123, "standard ft^3/min" },
            { 130, "ft^3/h" },
            { 131, "m^3/min" },
            { 132, "bbl/s" },
            { 133, "bbl/min" },
            { 134, "bbl/h" },
            { 135, "bbl/d" },
            { 136, "gal/h" },
            { 137, "imp. gal/s" },
            { 138, "L/h" },
            { 235, "gal/d" },
            //Velocidade
            { 20, "ft/s" },
            { 21, "m/s" },
            { 114, "in/s" },
            { 115, "in/min" },
            { 116, "ft/min" },
            { 120, "m/h" },
            //Volume
            { 40, "gal" },
            { 41, "L" },
            { 42, "imp. gal" },
            { 43, "m^3" },
            { 46, "bbl" },
            { 110, "bu." },
            { 111, "yd^3" },
            { 112, "ft^3" },
            { 113, "in^3" },
            { 124, "bbl liq" },
            { 166, "normal m^3" },
            { 167, "normal L" },
            { 168, "standard ft^3" },
            { 236, "hL" },
            //Comprimento
            { 44, "ft" },
            { 45, "m" },
            { 47, "in" },
            { 48, "cm" },
            { 49, "mm" },
            //Tempo
            { 50, "min" },
            { 51, "s" },
            { 52, "h" },
            { 53, "d" },
            //Massa
            { 60, "g" },
            { 61, "kg" },
            { 62, "t" },
            { 63, "lb" },
            { 64, "ston" },
            { 65, "lton" },
            { 125, "oz" },
            //Vazão de Massa
            { 70, "g/s" },
            { 71, "g/min" },
            { 72, "g/h" },
            { 73, "kg/s" },
            { 74, "kg/min" },
            { 75, "kg/h" },
            { 76, "kg/d" },
            { 77, "t/min" },
            { 78, "t/h" },
            { 79, "t/d" },
            { 80, "lb/s" },
            { 81, "lb/min" },
            { 82, "lb/h" },
            { 83, "lb/d" },
            { 84, "ston/min" },
            { 85, "ston/h" },
            { 86, "ston/d" },
            { 87, "lton/h" },
            { 88, "lton/d" },
            //Densidade
            { 90, "SG" },
            { 91, "g/m^3" },
            { 92, "kg/m^3" },
            { 93, "lb/gal" },
            { 94, "lb/ft^3" },
            { 95, "g/mL" },
            { 96, "kg/L" },
            { 97, "g/L" },
            { 98, "lb/in^3" },
            { 99, "ston/yd^3" },
            { 100, "°Tw" },
            { 102, "°Bé (heavy)" },
            { 103, "°Bé (light)" },
            { 104, "°API" },
            { 146, "µg/L" },
            { 147, "µg/m^3" },
            //Viscosidade
            { 54, "cS" },
            { 55, "cP" },
            //Eletro-Magnética
            { 36, "mV" },
            { 58, "V" },
            { 39, "mA" },
            { 37, "Ω" },
            { 163, "kΩ" },
            //Força
            { 69, "N/m" },
            { 89, "DTH" },
            { 126, "ft·lbf" },
            //Energia
            { 128, "kW/h" },
            { 162, "Mcal" },
            { 164, "MJ" },
            { 165, "Btu" },
            //Potência
            { 127, "kW" },
            { 129, "hp" },
            //Potência
            { 140, "Mcal/h" },
            { 141, "MJ/h" },
            { 142, "Btu/h" },
            //Outras Derivadas
            { 117, "°/s" },
            { 118, "rev/s" },
            { 119, "rpm" },
            { 38, "Hertz" },
            { 56, "µS" },
            { 57, "%" },
            { 59, "pH" },
            { 66, "mS/cm" },
            { 67, "µS/cm" },
            { 68, "N" },
            { 101, "°Bx" },
            //Volume vs Volume
            { 105, "%/weight" },
            { 106, "%/volume" },
            { 107, "Balling" },
            { 108, "proof per volume" },
            { 109, "proof per mass" },
            { 139, "ppm" },
            { 143, "°" },
            { 144, "rad" },
            { 148, "% consistency" },
            { 149, "volume %" },
            { 150, "% steam quality" },
            { 151, "feet-inches-sixteenths" },
            { 152, "ft^3/lb" },
            { 153, "pF" },
            { 154, "mL/L" },
            { 155, "µL/L" },
            { 160, "°P" },
            { 161, "%LEL" },
            { 169, "ppb" }
        };

        /// <summary>
        /// Pressure-only subset with the same key set as the pressure block of the full table. It
        /// is a separate Dictionary instance, so editing one table never changes the other. A new
        /// pressure unit has to be added in both places for the two to stay in step. Compare units
        /// by key rather than by label, because the text stored for one key need not be
        /// character-for-character identical across tables.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesPressure = new Dictionary<byte, string>() {
            { 1, "inH2O (68°F)" },
            { 2, "inHg (0°C)" },
            { 3, "ftH2O(68°F)" },
            { 4, "mmH2O (68°F)" },
            { 5, "mmHg (0°C)" },
            { 6, "psi" },
            { 7, "bar" },
            { 8, "mbar" },
            { 9, "g/cm^2" },
            { 10, "kg/cm^2" },
            { 11, "Pa" },
            { 12, "kPa" },
            { 13, "torr" },
            { 14, "atm" },
            { 145, "inH2O (60°F)" },
            { 170, "cmH2O (4°C)" },
            { 171, "mH2O (4°C)" },
            { 172, "cmHg (0°C)" },
            { 173, "psf" },
            { 174, "hPA" },
            { 175, "psia" },
            { 176, "kg/m^2" },
            { 177, "ftH2O (4°C)" },
            { 178, "ftH2O (60°F)" },
            { 179, "mHg (0°C)" },
            { 237, "MPa" },
            { 238, "inH2O (4°C)" },
            { 239, "mmH2O(4°C)" },
        };

        /// <summary>
        /// Four temperature codes, 32 through 35, with the same keys as the temperature block of
        /// the full table. The narrower temperature tables further down drop some of these keys.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesTemperature = new Dictionary<byte, string>() {
            { 32, "°C" },
            { 33, "°F" },
            { 34, "°R" },
            { 35, "K" },
        };

        /// <summary>
        /// Holds only keys 36 and 58. The other electrical codes of the full table (37, 39 and 163)
        /// are absent here, so looking them up in this table throws even though the full table
        /// resolves them.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesElectromagnetic = new Dictionary<byte, string>() {
            { 36, "mV" },
            { 58, "V" },
        };

        /// <summary>
        /// Volumetric flow subset with the same keys as the flow block of the full table, kept as
        /// its own instance. The text for a key can differ between the two tables; keys 23 and 25
        /// are spelled out here but abbreviated there. Anything that matches a device's unit
        /// against a chosen entry should therefore compare the byte key, not the string.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesVolumetricFlow = new Dictionary<byte, string>() {
            { 15, "ft^3/min" },
            { 16, "gal/min" },
            { 17, "L/min" },
            { 18, "imp. gal/min" },
            { 19, "m^3/h" },
            { 22, "gal/s" },
            { 23, "million gal/d" },
            { 24, "L/s" },
            { 25, "million L/d" },
            { 26, "ft^3/s" },
            { 27, "ft^3/d" },
            { 28, "m^3/s" },
            { 29, "m^3/d" },
            { 30, "imp. gal/h" },
            { 31, "imp. gal/d" },
            { 121, "normal m^3/h" },
            { 122, "normal L/h" },
            { 123, "standard ft^3/min" },
            { 130, "ft^3/h" },
            { 131, "m^3/min" },
            { 132, "bbl/s" },
            { 133, "bbl/min" },
            { 134, "bbl/h" },
            { 135, "bbl/d" },
            { 136, "gal/h" },
            { 137, "imp. gal/s" },
            { 138, "L/h" },
            { 235, "gal/d" },
        };

        /// <summary>
        /// Mass flow codes, a contiguous run from 70 to 88 (nineteen keys), matching the mass-flow
        /// block of the full table.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesMassFlow = new Dictionary<byte, string>() {
            { 70, "g/s" },
            { 71, "g/min" },
            { 72, "g/h" },
            { 73, "kg/s" },
            { 74, "kg/min" },
            { 75, "kg/h" },
            { 76, "kg/d" },
            { 77, "t/min" },
            { 78, "t/h" },
            { 79, "t/d" },
            { 80, "lb/s" },
            { 81, "lb/min" },
            { 82, "lb/h" },
            { 83, "lb/d" },
            { 84, "ston/min" },
            { 85, "ston/h" },
            { 86, "ston/d" },
            { 87, "lton/h" },
            { 88, "lton/d" },
        };

        /// <summary>
        /// Merges two quantities into one table. Mass codes 60 through 65 and 125 come first,
        /// followed by the volume codes from 40 up to 236. A key alone does not say which of the
        /// two quantities it is. Telling them apart needs the key ranges or another table.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesMassAndVolume = new Dictionary<byte, string>() {
            { 60, "g" },
            { 61, "kg" },
            { 62, "t" },
            { 63, "lb" },
            { 64, "ston" },
            { 65, "lton" },
            { 125, "oz" },
            { 40, "gal" },
            { 41, "L" },
            { 42, "imp. gal" },
            { 43, "m^3" },
            { 46, "bbl" },
            { 110, "bu." },
            { 111, "yd^3" },
            { 112, "ft^3" },
            { 113, "in^3" },
            { 124, "bbl liq" },
            { 166, "normal m^3" },
            { 167, "normal L" },
            { 168, "standard ft^3" },
            { 236, "hL" },
        };

        /// <summary>
        /// Time codes 50 through 53, the same four keys as the time block of the full table.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesTime = new Dictionary<byte, string>() {
            { 50, "min" },
            { 51, "s" },
            { 52, "h" },
            { 53, "d" },
        };

        /// <summary>
        /// Narrower temperature choice that keeps 32, 33 and 35 and leaves out 34. A device
        /// reporting 34 resolves in the full and temperature tables but throws here.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesTemperatureLimited = new Dictionary<byte, string>() {
            { 32, "°C" },
            { 33, "°F" },
            { 35, "K" },
        };

        /// <summary>
        /// Single-entry table, so anything populated from it can offer only one choice (key 32).
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesCelsius = new Dictionary<byte, string>() {
            { 32, "°C" },
        };

        /// <summary>
        /// Single-entry table holding key 36 alone.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesMilivolts = new Dictionary<byte, string>() {
            { 36, "mV" },
        };

        /// <summary>
        /// Single-entry table holding key 37 alone.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesOhms = new Dictionary<byte, string>() {
            { 37, "Ω" },
        };

        /// <summary>
        /// Holds exactly the union of the three single-entry tables above: 32, 36 and 37. Each is a
        /// separate instance, so a label edited in one of them is not reflected in the others.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesMST = new Dictionary<byte, string>() {
            { 32, "°C" },
            { 36, "mV" },
            { 37, "Ω" },
        };

        /// <summary>
        /// Reduced pressure set containing keys 1 through 14 plus 238 and 237, inserted in that
        /// order. It omits 145, 170 through 179 and 239, which the pressure table has. A code from
        /// that omitted group throws here while resolving in the pressure and full tables.
        /// </summary>
        public static Dictionary<Byte, string> EngineeringUnitsCodesRPGen1 = new Dictionary<byte, string>() {
            { 1, "inH2O (68°F)" },
            { 2, "inHg (0°C)" },
            { 3, "ftH2O(68°F)" },
            { 4, "mmH2O (68°F)" },
            { 5, "mmHg (0°C)" },
            { 6, "psi" },
            { 7, "bar" },
            { 8, "mbar" },
            { 9, "g/cm^2" },
            { 10, "kg/cm^2" },
            { 11, "Pa" },
            { 12, "kPa" },
            { 13, "torr" },
            { 14, "atm" },
            { 238, "inH2O (4°C)" },
            { 237, "MPa" },
        };

        /// <summary>
        /// Keys 0 to 5, 230 and 240 to 242, with 230 inserted last. SetContext replaces every label
        /// here except key 0. The linear entry therefore shows its initializer text in every
        /// locale, while the other entries follow the app resources.
        /// </summary>
        public static Dictionary<Byte, string> TransferFunctionCodes = new Dictionary<byte, string>() {
            { 0, "Linear (y = ax + b)" },
            { 1, "Raíz Quadrada (y = √x)" },
            { 2, "Raíz Quadrada do Cubo (y = √(x^3))" },
            { 3, "Raíz Quadrada da Quinta (y = √(x^5))" },
            { 4, "Especial" },
            { 5, "Quadrado (y = x^2)" },
            { 240, "Tabela" },
            { 241, "Tabela com Raíz Quadrada" },
            { 242, "Raíz Quadrada com Tabela" },
            { 230, "Discreta (Switch)" },
        };

        /// <summary>
        /// Starts with the same keys and the same labels as TransferFunctionCodes, but it is a
        /// separate instance that SetContext never updates. After SetContext runs, the same code
        /// can show localized text in one table and the initializer text in the other.
        /// </summary>
        public static Dictionary<Byte, string> TransferFunctionSPTCodes = new Dictionary<byte, string>() {
            { 0, "Linear (y = ax + b)" },
            { 1, "Raíz Quadrada (y = √x)" },
            { 2, "Raíz Quadrada do Cubo (y = √(x^3))" },
            { 3, "Raíz Quadrada da Quinta (y = √(x^5))" },
            { 4, "Especial" },
            { 5, "Quadrado (y = x^2)" },
            { 240, "Tabela" },
            { 241, "Tabela com Raíz Quadrada" },
            { 242, "Raíz Quadrada com Tabela" },
            { 230, "Discreta (Switch)" },
        };

        /// <summary>
        /// Only linear (0) and square root (1). SetContext replaces key 1 and leaves key 0, so both
        /// entries of this table are only partly localized as a set.
        /// </summary>
        public static Dictionary<Byte, string> TransferFunctionCodesPressureLimited = new Dictionary<byte, string>() {
            { 0, "Linear (y = ax + b)" },
            { 1, "Raíz Quadrada (y = √x)" },
        };

        /// <summary>
        /// Single linear entry. SetContext never changes it, so its text is the initializer string
        /// in every locale.
        /// </summary>
        public static Dictionary<Byte, string> TransferFunctionCodesTemperatureLimited = new Dictionary<byte, string>() {
            { 0, "Linear (y = ax + b)" },
        };

        /// <summary>
        /// Keys 0, 1 and 239. The third key is not adjacent to the others, so a picker cannot map
        /// list position straight to the code; it has to carry the key. SetContext replaces all
        /// three labels.
        /// </summary>
        public static Dictionary<Byte, string> AlarmSelectionCodes = new Dictionary<byte, string>() {
            { 0, "Alto" },
            { 1, "Baixo" },
            { 239, "Último Valor Selecionado" },
        };

        /// <summary>
        /// Codes 0 and 1. SetContext replaces both with resource text.
        /// </summary>
        public static Dictionary<Byte, string> WriteProtectCodes = new Dictionary<byte, string>() {
            { 0, "Modificações Permitidas" },
            { 1, "Modificações Bloqueadas" }
        };

        /// <summary>
        /// Byte-keyed manufacturer table covering 0 through 224, then 249 and 251. Labels are not
        /// unique. Keys 5, 18, 22 and 26 share one label, as do 0 and 251, 25 and 144, 47 and 87,
        /// 84 and 88, and 177 and 186. A reverse lookup from label to code is therefore ambiguous
        /// and should not be relied on. SetContext never changes this table.
        /// </summary>
        public static Dictionary<Byte, string> ManufacturerIdentificationCodes = new Dictionary<byte, string>() {
            { 0, "Valnelia" },
            { 1, "Acromag" },
            { 2, "Allen Bradley" },
            { 3, "Ametek" },
            { 4, "Analog Devices" },
            { 5, "ABB" },
            { 6, "Beckman" },
            { 7, "Bell Microsensor" },
            { 8, "Bourns" },
            { 9, "Bristol Babcock" },
            { 10, "Brooks  Instrument" },
            { 11, "Chessell" },
            { 12, "Combustion Engineering" },
            { 13, "Daniel Industries" },
            { 14, "Delta" },
            { 15, "Dieterich Standard" },
            { 16, "Dohrmann" },
            { 17, "Endress & Hauser" },
            { 18, "ABB" },
            { 19, "Fisher Controls" },
            { 20, "Foxboro" },
            { 21, "Fuji" },
            { 22, "ABB" },
            { 23, "Honeywell" },
            { 24, "ITT  Barton" },
            { 25, "Thermo MeasureTech" },
            { 26, "ABB" },
            { 27, "Leeds & Northrup" },
            { 28, "Leslie" },
            { 29, "M-System Co." },
            { 30, "Measurex" },
            { 31, "Micro Motion" },
            { 32, "Moore  Industries" },
            { 33, "PRIME Measurement Products" },
            { 34, "Ohkura Electric" },
            { 35, "Paine" },
            { 36, "Rochester  Instrument Systems" },
            { 37, "Ronan" },
            { 38, "Rosemount" },
            { 39, "Peek Measurement" },
            { 40, "Actaris Neptune" },
            { 41, "Sensall" },
            { 42, "Siemens" },
            { 43, "Weed" },
            { 44, "Toshiba" },
            { 45, "Transmation" },
            { 46, "Rosemount Analytic" },
            { 47, "Metso  Automation" },
            { 48, "Flowserve" },
            { 49, "Varec" },
            { 50, "Viatran" },
            { 51, "Delta/Weed" },
            { 52, "Westinghouse" },
            { 53, "Xomox" },
            { 54, "Yamatake" },
            { 55, "Yokogawa" },
            { 56, "Nuovo  Pignone" },
            { 57, "Promac" },
            { 58, "Exac  Corporation" },
            { 59, "Mobrey" },
            { 60, "Arcom Control System" },
            { 61, "Princo" },
            { 62, "Smar" },
            { 63, "Foxboro  Eckardt" },
            { 64, "Measurement  Technology" },
            { 65, "Applied System Technologies" },
            { 66, "Samson" },
            { 67, "Sparling  Instruments" },
            { 68, "Fireye" },
            { 69, "Krohne" },
            { 70, "Betz" },
            { 71, "Druck" },
            { 72, "SOR" },
            { 73, "Elcon  Instruments" },
            { 74, "EMCO" },
            { 75, "Termiflex  Corporation" },
            { 76, "VAF  Instruments" },
            { 77, "Westlock  Controls" },
            { 78, "Drexelbrook" },
            { 79, "Saab Tank Control" },
            { 80, "K-TEK" },
            { 81, "SENSIDYNE, INC" },
            { 82, "Draeger" },
            { 83, "Raytek" },
            { 84, "Siemens Milltronics PI" },
            { 85, "BTG" },
            { 86, "Magnetrol" },
            { 87, "Metso  Automation" },
            { 88, "Siemens Milltronics PI" },
            { 89, "HELIOS" },
            { 90, "Anderson  Instrument Company" },
            { 91, "INOR" },
            { 92, "ROBERTSHAW" },
            { 93, "PEPPERL+FUCHS" },
            { 94, "ACCUTECH" },
            { 95, "Flow Measurement" },
            { 96, "Bourdon-Haenni" },
            { 97, "Knick" },
            { 98, "VEGA" },
            { 99, "MTS Systems Corp." },
            { 100, "Oval" },
            { 101, "Masoneilan-Dresser" },
            { 102, "BESTA" },
            { 103, "Ohmart" },
            { 104, "Harold Beck and Sons" },
            { 105, "rittmeyer  instrumentation" },
            { 106, "Rossel Messtechnik" },
            { 107, "WIKA" },
            { 108, "Bopp & Reuther Messtechnik" },
            { 109, "PR Electronics" },
            { 110, "Jordan Controls" },
            { 111, "Valcom s.r.l." },
            { 112, "US ELECTRIC MOTORS" },
            { 113, "Apparatebau Hundsbach" },
            { 114, "Dynisco" },
            { 115, "Spriano" },
            { 116, "Direct Measurement" },
            { 117, "Klay  Instruments" },
            { 118, "CiDRA CORP." },
            { 119, "MMG AM DTR" },
            { 120, "Buerkert Fluid Control Systems" },
            { 121, "AALIANT Process Mgt" },
            { 122, "PONDUS INSTRUMENTS" },
            { 123, "ZAP S.A. Ostrow Wielkopolski" },
            { 124, "GLI" },
            { 125, "Fisher-Rosemount  Performance  Technologies" },
            { 126, "Paper Machine  Components" },
            { 127, "LABOM" },
            { 128, "Danfoss" },
            { 129, "Turbo" },
            { 130, "TOKYO KEISO" },
            { 131, "SMC" },
            { 132, "Status  Instruments" },
            { 133, "Huakong" },
            { 134, "Duon System" },
            { 135, "Vortek  Instruments, LLC" },
            { 136, "AG Crosby" },
            { 137, "Action  Instruments" },
            { 138, "Keystone  Controls" },
            { 139, "Thermo  Electric Co." },
            { 140, "ISE Magtek" },
            { 141, "Rueger" },
            { 142, "Mettler  Toledo" },
            { 143, "Det-Tronics" },
            { 144, "Thermo MeasureTech" },
            { 145, "DeZURIK" },
            { 146, "Phase Dynamics" },
            { 147, "WELLTECH SHANGHAI" },
            { 148, "ENRAF" },
            { 149, "4tech ASA" },
            { 150, "Brandt  Instruments" },
            { 151, "Nivelco" },
            { 152, "Camille Bauer" },
            { 153, "Metran" },
            { 154, "Milton Roy Co." },
            { 155, "PMV" },
            { 156, "Turck" },
            { 157, "Panametrics" },
            { 158, "R. Stahl" },
            { 159, "Analytical  Technology  Inc." },
            { 160, "FINT" },
            { 161, "BERTHOLD" },
            { 162, "InterCorr" },
            { 163, "China BRICONTE Co Ltd" },
            { 164, "Electron Machine" },
            { 165, "Sierra  Instruments" },
            { 166, "Fluid Components  Intl" },
            { 167, "Solid AT" },
            { 168, "Meriam  Instrument" },
            { 169, "Invensys" },
            { 170, "S-Products" },
            { 171, "Tyco Valves & Controls" },
            { 172, "Micro Matic  Instrument A/S" },
            { 173, "J-Tec Associates" },
            { 174, "TRACERCO" },
            { 175, "AGAR" },
            { 176, "Phoenix  Contact" },
            { 177, "Andean  Instruments" },
            { 178, "Amer. Level  Instr." },
            { 179, "Hawk" },
            { 180, "YTC" },
            { 181, "Pyromation  Inc." },
            { 182, "Satron  Instruments" },
            { 183, "BIFFI" },
            { 184, "SAIC" },
            { 185, "BD Sensors" },
            { 186, "Andean  Instruments" },
            { 187, "Kemotron" },
            { 188, "APLISENS" },
            { 189, "Badger Meter" },
            { 190, "HIMA" },
            { 191, "GP:50" },
            { 192, "Kongsberg Maritime" },
            { 193, "ASA S.p.A." },
            { 194, "Hengesbach" },
            { 195, "Lanlian  Instruments" },
            { 196, "Spectrum Controls" },
            { 197, "Kajaani Process Measurements" },
            { 198, "FAFNIR" },
            { 199, "SICK-MAIHAK" },
            { 200, "JSP Nova Paka" },
            { 201, "MESACON" },
            { 202, "Spirax Sarco Italy" },
            { 203, "L&J TECHNOLOGIES" },
            { 204, "Tecfluid S.A." },
            { 205, "Sailsors  Instruments" },
            { 206, "Roost" },
            { 207, "KOSO" },
            { 208, "MJK" },
            { 209, "GE Energy" },
            { 210, "BW Technologies" },
            { 211, "HEINRICHS" },
            { 212, "SIC" },
            { 213, "HACH LANGE" },
            { 214, "Exalon  Instruments" },
            { 215, "FAURE HERMAN" },
            { 216, "STI S.r.l." },
            { 217, "Manometr-Kharkiv" },
            { 218, "Dalian-Instruments" },
            { 219, "Spectrex" },
            { 220, "SIPAI  Instruments" },
            { 221, "Advanced Flow" },
            { 222, "Rexa. Koso America" },
            { 223, "General Monitors,  Inc." },
            { 224, "Manufacturer Expansion" },
            { 249, "HART Communication Foundation" },
            { 251, "Valnelia" }
        };

        /// <summary>
        /// Uses Int32 keys because its last block, the consecutive codes 24576 through 24659, does
        /// not fit in a byte. A byte code converts implicitly to int, so the same code can be
        /// looked up here too. The key sets of the two manufacturer tables differ, though: 93 and
        /// 251 exist only in the byte table, and 225 exists only here. Labels for the same key are
        /// not always the same text in the two tables.
        /// </summary>
        public static Dictionary<Int32, string> ExtendedManufacturerIdentificationCodes = new Dictionary<int, string>() {
            { 0, "Valnelia" },
            { 1, "Acromag" },
            { 2, "Allen Bradley " },
            { 3, "Ametek" },
            { 4, "Analog Devices " },
            { 5, "ABB" },
            { 6, "Beckman" },
            { 7, "Bell Microsensor " },
            { 8, "Bourns" },
            { 9, "Bristol Babcock " },
            { 10, "Brooks Instrument " },
            { 11, "Chessell" },
            { 12, "Combustion Engineering " },
            { 13, "Daniel Industries" },
            { 14, "Delta" },
            { 15, "Dieterich Standard " },
            { 16, "Dohrmann" },
            { 17, "Endress & Hauser " },
            { 18, "ABB" },
            { 19, "Fisher Controls " },
            { 20, "Foxboro" },
            { 21, "Fuji " },
            { 22, "ABB" },
            { 23, "Honeywell " },
            { 24, "ITT Barton" },
            { 25, "Thermo MeasureTech " },
            { 26, "ABB" },
            { 27, "Leeds & Northrup " },
            { 28, "Leslie" },
            { 29, "M-System Co. " },
            { 30, "Measurex" },
            { 31, "Micro Motion " },
            { 32, "Moore Industries" },
            { 33, "PRIME Measurement Products " },
            { 34, "Ohkura Electric " },
            { 35, "Paine" },
            { 36, "Rochester Instrument Systems " },
            { 37, "Ronan" },
            { 38, "Rosemount" },
            { 39, "Peek Measurement " },
            { 40, "Actaris Neptune" },
            { 41, "Sensall " },
            { 42, "Siemens " },
            { 43, "Weed " },
            { 44, "Toshiba" },
            { 45, "Transmation" },
            { 46, "Rosemount Analytic " },
            { 47, "Metso Automation" },
            { 48, "Flowserve " },
            { 49, "Varec " },
            { 50, "Viatran" },
            { 51, "Delta/Weed " },
            { 52, "Westinghouse" },
            { 53, "Xomox" },
            { 54, "Yamatake " },
            { 55, "Yokogawa" },
            { 56, "Nuovo Pignone " },
            { 57, "Promac" },
            { 58, "Exac Corporation " },
            { 59, "Mobrey" },
            { 60, "Arcom Control System " },
            { 61, "Princo" },
            { 62, "Smar " },
            { 63, "Foxboro Eckardt" },
            { 64, "Measurement Technology " },
            { 65, "Applied System Technologies" },
            { 66, "Samson" },
            { 67, "Sparling Instruments " },
            { 68, "Fireye" },
            { 69, "Krohne " },
            { 70, "Betz " },
            { 71, "Druck " },
            { 72, "SOR" },
            { 73, "Elcon Instruments " },
            { 74, "EMCO" },
            { 75, "Termiflex Corporation " },
            { 76, "VAF Instruments" },
            { 77, "Westlock Controls " },
            { 78, "Drexelbrook" },
            { 79, "Saab Tank Control" },
            { 80, "K-TEK" },
            { 81, "SENSIDYNE, INC " },
            { 82, "Draeger " },
            { 83, "Raytek" },
            { 84, "Siemens Milltronics PI " },
            { 85, "BTG" },
            { 86, "Magnetrol" },
            { 87, "Metso Automation " },
            { 88, "Siemens Milltronics PI " },
            { 89, "HELIOS" },
            { 90, "Anderson Instrument Company " },
            { 91, "INOR" },
            { 92, "ROBERTSHAW 005D PEPPERL+FUCHS " },
            { 94, "ACCUTECH" },
            { 95, "Flow Measurement " },
            { 96, "Bourdon-Haenni " },
            { 97, "Knick " },
            { 98, "VEGA" },
            { 99, "MTS Systems Corp. " },
            { 100, "Oval" },
            { 101, "Masoneilan-Dresser " },
            { 102, "BESTA " },
            { 103, "Ohmart" },
            { 104, "Harold Beck and Sons " },
            { 105, "rittmeyer instrumentation" },
            { 106, "Rossel Messtechnik " },
            { 107, "WIKA " },
            { 108, "Bopp & Reuther Messtechnik " },
            { 109, "PR Electronics " },
            { 110, "Jordan Controls " },
            { 111, "Valcom s.r.l." },
            { 112, "US ELECTRIC MOTORS " },
            { 113, "Apparatebau Hundsbach" },
            { 114, "Dynisco " },
            { 115, "Spriano" },
            { 116, "Direct Measurement " },
            { 117, "Klay Instruments" },
            { 118, "CiDRA CORP. " },
            { 119, "MMG AM DTR" },
            { 120, "Buerkert Fluid Control Systems " },
            { 121, "Venture Measurement" },
            { 122, "PONDUS INSTRUMENTS " },
            { 123, "ZAP S.A. Ostrow Wielkopolski " },
            { 124, "GLI" },
            { 125, "Fisher-Rosemount Performance " },
            { 126, "Paper Machine Components " },
            { 127, "LABOM " },
            { 128, "Danfoss " },
            { 129, "Turbo" },
            { 130, "TOKYO KEISO " },
            { 131, "SMC" },
            { 132, "Status Instruments " },
            { 133, "Huakong" },
            { 134, "Duon System" },
            { 135, "Vortek Instruments, LLC " },
            { 136, "AG Crosby" },
            { 137, "Action Instruments" },
            { 138, "Keystone Controls " },
            { 139, "Thermo Electric Co.  " },
            { 140, "ISE Magtek " },
            { 141, "Rueger 142 " },
            { 142, "Mettler Toledo" },
            { 143, "Det-Tronics" },
            { 144, "Thermo MeasureTech " },
            { 145, "DeZURIK" },
            { 146, "Phase Dynamics" },
            { 147, "WELLTECH SHANGHAI " },
            { 148, "ENRAF" },
            { 149, "4tech ASA" },
            { 150, "Brandt Instruments " },
            { 151, "Nivelco" },
            { 152, "Camille Bauer " },
            { 153, "Metran" },
            { 154, "Milton Roy Co. " },
            { 155, "PMV " },
            { 156, "Turck" },
            { 157, "Panametrics " },
            { 158, "R. Stahl " },
            { 159, "Analytical Technology Inc." },
            { 160, "FINT " },
            { 161, "BERTHOLD " },
            { 162, "InterCorr " },
            { 163, "China BRICONTE Co Ltd " },
            { 164, "Electron Machine " },
            { 165, "Sierra Instruments " },
            { 166, "Fluid Components Intl " },
            { 167, "Solid AT " },
            { 168, "Meriam Instrument" },
            { 169, "Invensys" },
            { 170, "S-Products " },
            { 171, "Tyco Valves & Controls " },
            { 172, "Micro Matic Instrument A/S " },
            { 173, "J-Tec Associates " },
            { 174, "TRACERCO " },
            { 175, "AGAR " },
            { 176, "Phoenix Contact " },
            { 177, "Andean Instruments " },
            { 178, "Amer. Level Instr. " },
            { 179, "Hawk " },
            { 180, "YTC " },
            { 181, "Pyromation Inc. " },
            { 182, "Satron Instruments " },
            { 183, "BIFFI " },
            { 184, "SAIC" },
            { 185, "BD Sensors" },
            { 186, "Andean Instruments" },
            { 187, "Kemotron " },
            { 188, "APLISENS " },
            { 189, "Badger Meter " },
            { 190, "HIMA" },
            { 191, "GP:50" },
            { 192, "Kongsberg Maritime" },
            { 193, "ASA S.p.A." },
            { 194, "Hengesbach " },
            { 195, "Lanlian Instruments" },
            { 196, "Spectrum Controls" },
            { 197, "Kajaani Process Measurements" },
            { 198, "FAFNIR " },
            { 199, "SICK-MAIHAK" },
            { 200, "JSP Nova Paka" },
            { 201, "MESACON " },
            { 202, "Spirax Sarco Italy " },
            { 203, "L&J TECHNOLOGIES " },
            { 204, "Tecfluid S.A. " },
            { 205, "Sailsors Instruments " },
            { 206, "Roost " },
            { 207, "KOSO " },
            { 208, "MJK " },
            { 209, "GE Energy" },
            { 210, "Honeywell Analytics " },
            { 211, "HEINRICHS " },
            { 212, "SIC " },
            { 213, "HACH LANGE" },
            { 214, "Exalon Instruments " },
            { 215, "FAURE HERMAN " },
            { 216, "STI S.r.l. " },
            { 217, "Manometr-Kharkiv " },
            { 218, "Dalian-Instruments " },
            { 219, "Spectrex " },
            { 220, "SIPAI Instruments " },
            { 221, "Advanced Flow " },
            { 222, "Rexa. Koso America " },
            { 223, "General Monitors, Inc. " },
            { 224, "Manufacturer Expansion " },
            { 225, "Manufacturer Expansion" },
            { 249, "HART Communication" },
            { 24576, "ExSaf " },
            { 24577, "SEOJIN INSTECH " },
            { 24578, "TASI FLOW " },
            { 24579, "Daehan Control " },
            { 24580, "APM " },
            { 24581, "ORANGE INST. UK " },
            { 24582, "BARTEC " },
            { 24583, "Detcon " },
            { 24584, "MSA " },
            { 24585, "METROVAL " },
            { 24586, "Etalon Rus " },
            { 24587, "JOGLER" },
            { 24588, "KSB " },
            { 24589, "Richter CT " },
            { 24590, "NET SAFETY " },
            { 24591, "SECanada " },
            { 24592, "SUPCON " },
            { 24593, "DKK - TOA " },
            { 24594, "Dwyer Instruments " },
            { 24595, "FineTek " },
            { 24596, "TopWorx Inc. " },
            { 24597, "HOFFER FLOW CNTRLS " },
            { 24598, "DUST NETWORKS " },
            { 24599, "Forbes Marshall " },
            { 24600, "All Measures, Ltd. " },
            { 24601, "MACTek " },
            { 24602, "CSI " },
            { 24603, "TC Fluid Control " },
            { 24604, "Rohrback Cosasco " },
            { 24605, "AirSprite " },
            { 24606, "Microcyber Inc. " },
            { 24607, "TIG " },
            { 24608, "ifm prover Gmbh " },
            { 24609, "FLEXIM " },
            { 24610, "TOKIMEC.INC " },
            { 24611, "SBEM " },
            { 24612, "SkoFlo Industries, Inc. " },
            { 24613, "StoneL Corporation " },
            { 24614, "EUREKA FLOW " },
            { 24615, "BEKA associates " },
            { 24616, "CAPSTAR AUTOMATION " },
            { 24617, "Pulsar " },
            { 24618, "Elemer " },
            { 24619, "Soft Tech Group " },
            { 24620, "FUJIAN WIDEPLUS PRECISION " },
            { 24621, "ENOTEC GmbH " },
            { 24622, "Val Controls A/S " },
            { 24623, "Kurz Instruments " },
            { 24624, "E-Senza Technologies" },
            { 24625, "Crowcon " },
            { 24626, "GEORGIN " },
            { 24627, "Eldridg Products " },
            { 24628, "DDTOP " },
            { 24629, "KSR Kuebler " },
            { 24630, "Armstrong Intl " },
            { 24631, "Hitachi High-Tech " },
            { 24632, "AMFLOW " },
            { 24633, "Fluidwell " },
            { 24634, "Mecon " },
            { 24635, "Fox Thermal Inst. " },
            { 24636, "EJMConsulting " },
            { 24637, "Anton Paar " },
            { 24638, "Dinel, s.r.o. " },
            { 24639, "Simtronics ASA " },
            { 24640, "INTEC " },
            { 24641, "Softing " },
            { 24642, "Fire Sentry Corp " },
            { 24643, "FUTURE INSTRUMENT " },
            { 24644, "MOTOYAMA " },
            { 24645, "ifak system " },
            { 24646, "MORGAN KOREA " },
            { 24647, "AWIATECH " },
            { 24648, "Coen Company " },
            { 24649, "United Electric " },
            { 24650, "Shanghai Sinoto Instrument Co." },
            { 24651, "MATSUSHIMA " },
            { 24652, "Westcontrol AS " },
            { 24653, "Oldham " },
            { 24654, "WooriTG " },
            { 24655, "trianglemicrosol " },
            { 24656, "Nivo Controls Pvt Ltd " },
            { 24657, "Nivis LLC " },
            { 24658, "SKF USA " },
            { 24659, "ESP Safety" },
        };

        /// <summary>
        /// Codes 0 and 1. SetContext assigns them the same off and on resources it uses for
        /// LoopCurrentModeCodes and OnOff, so after localization all three tables show identical
        /// text.
        /// </summary>
        public static Dictionary<Byte, string> BurstModeCodes = new Dictionary<byte, string>() {
            { 0, "Desabilitado" },
            { 1, "Habilitado" }
        };

        /// <summary>
        /// Same keys and, after SetContext, the same off and on text as BurstModeCodes, although
        /// each table is a separate instance.
        /// </summary>
        public static Dictionary<Byte, string> LoopCurrentModeCodes = new Dictionary<byte, string>() {
            { 0, "Desabilitado" },
            { 1, "Habilitado" }
        };

        /// <summary>
        /// Three states, 0 through 2. SetContext replaces all three labels from resources.
        /// </summary>
        public static Dictionary<Byte, string> LockDeviceCodes = new Dictionary<byte, string>() {
            { 0, "Destravado" },
            { 1, "Travado Temporariamente" },
            { 2, "Travado Permanentemente" }
        };

        /// <summary>
        /// Two separate key ranges: 4 to 7 for actual families, and 250 to 253 for the
        /// not-available, none, unknown and special markers. SetContext replaces every entry here.
        /// Key 253 shares its special resource with key 4 of TransferFunctionCodes.
        /// </summary>
        public static Dictionary<Byte, string> DeviceVariableFamilyCodes = new Dictionary<byte, string> {
            { 4, "Temperatura" },
            { 5, "Pressão" },
            { 6, "Válvula/Atuador" },
            { 7, "Controlador PID" },
            { 250, "Não Disponível" },
            { 251, "Nenhum" },
            { 252, "Desconhecido" },
            { 253, "Especial" }
        };

        /// <summary>
        /// Several keys map to the same label. Keys 0, 254 and 255 all give the PV text, 64 and 240
        /// both give temperature, and 85 and 241 both give resistance. SetContext keeps those
        /// pairings because it assigns the same resource ids to them. A label therefore cannot be
        /// turned back into one class code. Keys present are 0, 64 to 91, 240 to 242 and 250 to
        /// 255.
        /// </summary>
        public static Dictionary<Byte, string> DeviceVariableClassCodes = new Dictionary<byte, string> {
            { 254, "PV" },
            { 255, "PV" },
            { 0, "PV" },
            { 64, "Temperatura" },
            { 65, "Pressão" },
            { 66, "Vazão" },
            { 67, "Velocidade" },
            { 68, "Volume" },
            { 69, "Comprimento" },
            { 70, "Tempo" },
            { 71, "Massa" },
            { 72, "Vazão de Massa" },
            { 73, "Densidade" },
            { 74, "Viscosidade" },
            { 75, "Velocidade Angular" },
            { 76, "Área" },
            { 77, "Energia" },
            { 78, "Força" },
            { 79, "Potência" },
            { 80, "Frequência" },
            { 81, "Analítica" },
            { 82, "Capacitância" },
            { 83, "Eletro-Magnética" },
            { 84, "Corrente" },
            { 85, "Resistência" },
            { 86, "Ângulo" },
            { 87, "Condutância" },
            { 88, "Volume por Volume" },
            { 89, "Volume por Massa" },
            { 90, "Concentração" },
            { 91, "Atuador de Válvula" },
            { 240, "Temperatura" },
            { 241, "Resistência" },
            { 242, "Voltagem" },
            { 250, "Não Disponível" },
            { 251, "Nenhum" },
            { 252, "Desconhecido" },
            { 253, "Especial" }
        };

        /// <summary>
        /// Keys start at 1, not 0: 1 is the lower point and 2 the upper. A zero code throws on
        /// indexing.
        /// </summary>
        public static Dictionary<Byte, string> TrimPointCodes = new Dictionary<byte, string>() {
            { 1, "Ponto Inferior" },
            { 2, "Ponto Superior" }
        };

        /// <summary>
        /// Sixteen entries, 0 through 15, whose label is just the decimal text of the key; for
        /// example, key 7 gives "7". They are digits, so SetContext leaves them alone. Any code
        /// above 15 throws on indexing.
        /// </summary>
        public static Dictionary<Byte, string> ShortAddressCodes = new Dictionary<byte, string>() {
            { 0, "0" },
            { 1, "1" },
            { 2, "2" },
            { 3, "3" },
            { 4, "4" },
            { 5, "5" },
            { 6, "6" },
            { 7, "7" },
            { 8, "8" },
            { 9, "9" },
            { 10, "10" },
            { 11, "11" },
            { 12, "12" },
            { 13, "13" },
            { 14, "14" },
            { 15, "15" },
        };

        /// <summary>
        /// Codes 0 to 2. SetContext maps key 0 to the same pv resource used for the PV class codes,
        /// so the two tables share that text.
        /// </summary>
        public static Dictionary<Byte, string> DisplayMode = new Dictionary<byte, string>() {
            { 0, "Variável Primária" },
            { 1, "Percentagem" },
            { 2, "Corrente" }
        };

        /// <summary>
        /// Seven variables, 0 through 6. SetContext replaces all of them. Key 2 uses the
        /// pv_percentage_user_unit resource and key 4 uses pv_percentage, so the two
        /// percentage-related entries come from different resources.
        /// </summary>
        public static Dictionary<Byte, string> SPTDeviceVariablesCodes = new Dictionary<byte, string>() {
            { 0, "Variável Primária" },
            { 1, "Corrente" },
            { 2, "PV na Unidade de Usuário" },
            { 3, "Totalização" },
            { 4, "PV%" },
            { 5, "Temperatura do Sensor" },
            { 6, "Temperatura da Placa" }
        };

        /// <summary>
        /// Codes 0 and 1, both replaced by SetContext.
        /// </summary>
        public static Dictionary<Byte, string> SPTTotalizationResetCodes = new Dictionary<byte, string>() {
            { 0, "Sem Reset" },
            { 1, "Com Reset" }
        };

        /// <summary>
        /// The label is offset from the key by two: key 0 means two wires and key 2 means four. For
        /// example, key 1 gives the three-wire text. A code of 3 or more throws on indexing.
        /// </summary>
        public static Dictionary<Byte, string> TemperatureSensorWires = new Dictionary<byte, string>() {
            { 0, "2 fios" },
            { 1, "3 fios" },
            { 2, "4 fios" }
        };

        /// <summary>
        /// Inserted out of numeric order: 10 to 20 first, then 0 to 9, then 21, 22 and 24 to 27,
        /// with no key 23. SetContext localizes only the letter-type labels at keys 0 to 9. The
        /// element names and range labels at keys 10 to 27 keep the initializer text.
        /// </summary>
        public static Dictionary<Byte, string> TemperatureSensorType = new Dictionary<byte, string>(){
            { 10, "Pt 100" },
            { 11, "Pt 500" },
            { 12, "Pt 1000" },
            { 13, "Cu 50" },
            { 14, "Cu 100" },
            { 15, "Ni 100 (5000ppm/K)" },
            { 16, "Ni 500 (5000ppm/K)" },
            { 17, "Ni 1000 (5000ppm/K)" },
            { 18, "Ni 100 (6180ppm/K)" },
            { 19, "Ni 500 (6180ppm/K)" },
            { 20, "Ni 1000 (6180ppm/K)" },
            { 0, "Tipo B" },
            { 1, "Tipo E" },
            { 2, "Tipo J" },
            { 3, "Tipo K" },
            { 4, "Tipo N" },
            { 5, "Tipo R" },
            { 6, "Tipo S" },
            { 7, "Tipo T" },
            { 8, "Tipo C" },
            { 9, "Tipo D" },
            { 21, "0...400R" },
            { 22, "0...2000R" },
            { 24, "-10...75mV" },
            { 25, "-100...100mV" },
            { 26, "-500...500mV" },
            { 27, "-1000...1000mV" }
        };

        /// <summary>
        /// Codes 0 and 1, both replaced by SetContext.
        /// </summary>
        public static Dictionary<Byte, string> MasterType = new Dictionary<byte, string>() {
            { 0, "Secundário" },
            { 1, "Primário" }
        };

        /// <summary>
        /// Generic 0 and 1 switch. After SetContext it shares its off and on resources with
        /// BurstModeCodes and LoopCurrentModeCodes.
        /// </summary>
        public static Dictionary<Byte, string> OnOff = new Dictionary<byte, string>() {
            { 0, "Desligado" },
            { 1, "Ligado" }
        };

        /// <summary>
        /// Replaces labels in place through Context.GetText. Every assignment uses the indexer on a
        /// key the initializer already created, so values change but no key is added and none is
        /// removed. Because the tables are static, the new text stays for the life of the process.
        /// Calling the method again re-reads every entry, for example with a context under another
        /// configuration. A null context throws NullReferenceException at the first GetText call. A
        /// write here while another thread reads the same Dictionary is not supported by that
        /// collection, so call this before other threads start lookups.
        /// </summary>
        public static void SetContext(Context context)
        {
            // Key 0 is deliberately absent from this run, so the linear entry keeps its
            // initializer label. The assignments run top to bottom, so a GetText failure partway
            // through leaves the earlier tables localized and the later ones still holding their
            // defaults.
            TransferFunctionCodes[01] = context.GetText(Resource.String.sqrt);
            TransferFunctionCodes[02] = context.GetText(Resource.String.sqrt_cube);
            TransferFunctionCodes[03] = context.GetText(Resource.String.sqrt_fifth);
            TransferFunctionCodes[04] = context.GetText(Resource.String.special);
            TransferFunctionCodes[05] = context.GetText(Resource.String.square);
            TransferFunctionCodes[240] = context.GetText(Resource.String.table);
            TransferFunctionCodes[241] = context.GetText(Resource.String.table_sqrt);
            TransferFunctionCodes[242] = context.GetText(Resource.String.sqrt_table);
            TransferFunctionCodes[230] = context.GetText(Resource.String.discrete);

            // Only the square-root entry is replaced. TransferFunctionSPTCodes and
            // TransferFunctionCodesTemperatureLimited have no line in this method at all.
            TransferFunctionCodesPressureLimited[01] = context.GetText(Resource.String.sqrt);

            // Key 239 is written by its own value, so all three alarm choices get resource text
            // despite the gap between the keys.
            AlarmSelectionCodes[00] = context.GetText(Resource.String.alarm_high);
            AlarmSelectionCodes[01] = context.GetText(Resource.String.alarm_low);
            AlarmSelectionCodes[239] = context.GetText(Resource.String.alarm_last);

            // Both write-protect states are replaced.
            WriteProtectCodes[00] = context.GetText(Resource.String.modif_allow);
            WriteProtectCodes[01] = context.GetText(Resource.String.modif_block);

            // The off and on resource ids used here repeat for LoopCurrentModeCodes and OnOff
            // below, so all three switch tables end up with matching text.
            BurstModeCodes[00] = context.GetText(Resource.String.off);
            BurstModeCodes[01] = context.GetText(Resource.String.on);

            LoopCurrentModeCodes[00] = context.GetText(Resource.String.off);
            LoopCurrentModeCodes[01] = context.GetText(Resource.String.on);

            // All three lock states are replaced. Each uses its own resource.
            LockDeviceCodes[00] = context.GetText(Resource.String.unlocked);
            LockDeviceCodes[01] = context.GetText(Resource.String.locked_tem);
            LockDeviceCodes[02] = context.GetText(Resource.String.locked_per);

            // Both the family range 4 to 7 and the marker range 250 to 253 are overwritten. The
            // special resource at 253 is the same one used for transfer function key 4.
            DeviceVariableFamilyCodes[04] = context.GetText(Resource.String.temperature);
            DeviceVariableFamilyCodes[05] = context.GetText(Resource.String.pressure);
            DeviceVariableFamilyCodes[06] = context.GetText(Resource.String.valve);
            DeviceVariableFamilyCodes[07] = context.GetText(Resource.String.pid);
            DeviceVariableFamilyCodes[250] = context.GetText(Resource.String.not_available);
            DeviceVariableFamilyCodes[251] = context.GetText(Resource.String.none);
            DeviceVariableFamilyCodes[252] = context.GetText(Resource.String.unknown);
            DeviceVariableFamilyCodes[253] = context.GetText(Resource.String.special);

            // Keys 255, 254 and 0 all read the pv resource. The shared-label behaviour of this
            // table therefore carries over into every locale.
            DeviceVariableClassCodes[255] = context.GetText(Resource.String.pv);
            DeviceVariableClassCodes[254] = context.GetText(Resource.String.pv);
            DeviceVariableClassCodes[0] = context.GetText(Resource.String.pv);
            DeviceVariableClassCodes[64] = context.GetText(Resource.String.temperature);
            DeviceVariableClassCodes[65] = context.GetText(Resource.String.pressure);
            DeviceVariableClassCodes[66] = context.GetText(Resource.String.flow);
            DeviceVariableClassCodes[67] = context.GetText(Resource.String.speed);
            DeviceVariableClassCodes[68] = context.GetText(Resource.String.volume);
            DeviceVariableClassCodes[69] = context.GetText(Resource.String.length);
            DeviceVariableClassCodes[70] = context.GetText(Resource.String.time);
            DeviceVariableClassCodes[71] = context.GetText(Resource.String.mass);
            DeviceVariableClassCodes[72] = context.GetText(Resource.String.mass_flow);
            DeviceVariableClassCodes[73] = context.GetText(Resource.String.density);
            DeviceVariableClassCodes[74] = context.GetText(Resource.String.viscosity);
            DeviceVariableClassCodes[75] = context.GetText(Resource.String.viscosity_angular);
            DeviceVariableClassCodes[76] = context.GetText(Resource.String.area);
            DeviceVariableClassCodes[77] = context.GetText(Resource.String.energy);
            DeviceVariableClassCodes[78] = context.GetText(Resource.String.force);
            DeviceVariableClassCodes[79] = context.GetText(Resource.String.power);
            DeviceVariableClassCodes[80] = context.GetText(Resource.String.frequency);
            DeviceVariableClassCodes[81] = context.GetText(Resource.String.analytic);
            DeviceVariableClassCodes[82] = context.GetText(Resource.String.capacitance);
            DeviceVariableClassCodes[83] = context.GetText(Resource.String.emf);
            DeviceVariableClassCodes[84] = context.GetText(Resource.String.current);
            DeviceVariableClassCodes[85] = context.GetText(Resource.String.resistance);
            DeviceVariableClassCodes[86] = context.GetText(Resource.String.angle);
            DeviceVariableClassCodes[87] = context.GetText(Resource.String.conductance);
            DeviceVariableClassCodes[88] = context.GetText(Resource.String.vol_per_vol);
            DeviceVariableClassCodes[89] = context.GetText(Resource.String.vol_per_mass);
            DeviceVariableClassCodes[90] = context.GetText(Resource.String.concentration);
            DeviceVariableClassCodes[91] = context.GetText(Resource.String.valve_actuator);
            // Keys 240 and 241 reuse the temperature and resistance resources already assigned to
            // 64 and 85. Key 242 gets its own voltage resource.
            DeviceVariableClassCodes[240] = context.GetText(Resource.String.temperature);
            DeviceVariableClassCodes[241] = context.GetText(Resource.String.resistance);
            DeviceVariableClassCodes[242] = context.GetText(Resource.String.voltage);
            // The marker keys 250 to 253 take the same four resources used for the family table's
            // marker keys. The two tables then show matching text for those codes.
            DeviceVariableClassCodes[250] = context.GetText(Resource.String.not_available);
            DeviceVariableClassCodes[251] = context.GetText(Resource.String.none);
            DeviceVariableClassCodes[252] = context.GetText(Resource.String.unknown);
            DeviceVariableClassCodes[253] = context.GetText(Resource.String.special);

            // Only keys 1 and 2 exist in this table, so no zero entry is written.
            TrimPointCodes[01] = context.GetText(Resource.String.trim_lowPoint);
            TrimPointCodes[02] = context.GetText(Resource.String.trim_upperPoint);

            // Key 0 takes the pv resource, shared with the variable-class table. Key 2 takes the
            // current resource, shared with SPTDeviceVariablesCodes key 1.
            DisplayMode[00] = context.GetText(Resource.String.pv);
            DisplayMode[01] = context.GetText(Resource.String.percentage);
            DisplayMode[02] = context.GetText(Resource.String.current);

            // All seven variable codes are replaced. Key 0 reuses the pv resource, and key 1
            // reuses current.
            SPTDeviceVariablesCodes[00] = context.GetText(Resource.String.pv);
            SPTDeviceVariablesCodes[01] = context.GetText(Resource.String.current);
            SPTDeviceVariablesCodes[02] = context.GetText(Resource.String.pv_percentage_user_unit);
            SPTDeviceVariablesCodes[03] = context.GetText(Resource.String.totalization);
            SPTDeviceVariablesCodes[04] = context.GetText(Resource.String.pv_percentage);
            SPTDeviceVariablesCodes[05] = context.GetText(Resource.String.cell_temperature);
            SPTDeviceVariablesCodes[06] = context.GetText(Resource.String.board_temperature);

            // Both reset options are replaced.
            SPTTotalizationResetCodes[00] = context.GetText(Resource.String.totalization_without_reset);
            SPTTotalizationResetCodes[01] = context.GetText(Resource.String.totalization_with_reset);

            // All three wiring codes are replaced. The offset of two between key and wire count
            // stays as it was.
            TemperatureSensorWires[00] = context.GetText(Resource.String.wires_2);
            TemperatureSensorWires[01] = context.GetText(Resource.String.wires_3);
            TemperatureSensorWires[02] = context.GetText(Resource.String.wires_4);

            // Only keys 0 to 9 are written. Keys 10 to 27 of this table keep their initializer
            // text in every locale.
            TemperatureSensorType[00] = context.GetText(Resource.String.type_B);
            TemperatureSensorType[01] = context.GetText(Resource.String.type_E);
            TemperatureSensorType[02] = context.GetText(Resource.String.type_J);
            TemperatureSensorType[03] = context.GetText(Resource.String.type_K);
            TemperatureSensorType[04] = context.GetText(Resource.String.type_N);
            TemperatureSensorType[05] = context.GetText(Resource.String.type_R);
            TemperatureSensorType[06] = context.GetText(Resource.String.type_S);
            TemperatureSensorType[07] = context.GetText(Resource.String.type_T);
            TemperatureSensorType[08] = context.GetText(Resource.String.type_C);
            TemperatureSensorType[09] = context.GetText(Resource.String.type_D);

            // Both master roles are replaced.
            MasterType[00] = context.GetText(Resource.String.secondary_master);
            MasterType[01] = context.GetText(Resource.String.primary_master);
            
            // The same off and on resources as the burst and loop-current tables. This is the last
            // write, so once it returns every localizable table holds resource text.
            OnOff[00] = context.GetText(Resource.String.off);
            OnOff[01] = context.GetText(Resource.String.on);
        }
    }
}
