using System.Collections.Generic;

namespace GrowaloneXNAEdition
{
    public class RecipeWorldBuilder
    {
        /// <summary>
        /// Builds a 100x60 world with one 8-tall cell per splice recipe. Recipe columns run from 5
        /// to 97, which gives 93 per row, and each new row starts 7 tiles lower.
        /// </summary>
        public static World BuildRecipeWorld()
        {
            // Origin of the whole layout. Everything is offset 10 tiles down from the top.
            int x = 0;
            int y = 10;

            World recipeWorld = new World();
            
            // First, empty out the whole map
            for (int X = 0; X < 100; X++)
            {
                for (int Y = 0; Y < 60; Y++)
                {
                    // Both layers get a fresh Block everywhere, so no map cell is left null.
                    recipeWorld.Map[X, Y, 0] = new Block();
                    recipeWorld.Map[X, Y, 1] = new Block();
                }
            }

            int i;
            int l;
            int wallHead;

            // Fill the initial "starting block" in the middle of the next big block. Also puts a sign with some text on it nearby... For the directions
            recipeWorld.Map[x + 1, y + 2, 0] = new Block(10);
            recipeWorld.Map[x + 1, y + 3, 0] = new Block(8);
            recipeWorld.Map[x + 2, y + 3, 0] = new Block(16);
            recipeWorld.Map[x + 2, y + 2, 0] = new Block(46);
            recipeWorld.Map[x + 2, y + 2, 0].StringData[0] = "Welcome to the Recipe World!\nThis world is designed to\nshow you all the recipes\nin Growalone!!";


            // Need to create a grow-barrier border around the sides and bottom of the small block
            i = 0;
            // Left outer wall at column x, rows y to y+7.
            while (i < 8)
            {
                recipeWorld.Map[0 + x, i + y, 0] = new Block(82);
                i++;
            }

            recipeWorld.Map[1 + x, 0 + y, 0] = new Block(82);
            recipeWorld.Map[1 + x, 7 + y, 0] = new Block(82);
            recipeWorld.Map[2 + x, 0 + y, 0] = new Block(82);
            recipeWorld.Map[2 + x, 7 + y, 0] = new Block(82);
            recipeWorld.Map[3 + x, 0 + y, 0] = new Block(82);
            recipeWorld.Map[3 + x, 7 + y, 0] = new Block(82);
            recipeWorld.Map[4 + x, 0 + y, 0] = new Block(82);
            recipeWorld.Map[4 + x, 7 + y, 0] = new Block(82);

            int mapX = 5;
            int mapY = 0;

            // Per recipe, going down the column: top at +0, enchanter showing the result at +2,
            // orbs at +3 and +5, sign with the recipe text at +4, barrier at +7.
            foreach (KeyValuePair<SpliceIngredients, SpliceData> k in Splicing.spliceData)
            {

                // Need to create a grow-barrier border around the sides and bottom of the small block
                if (mapY == 0)
                {
                    recipeWorld.Map[mapX + x, 0 + y + mapY, 0] = new Block(82);
                }
                else
                {
                    recipeWorld.Map[mapX + x, 0 + y + mapY, 0] = new Block(0);
                }

                recipeWorld.Map[mapX + x, 2 + y + mapY, 0] = new Block(74); // Enchanter
                recipeWorld.Map[mapX + x, 2 + y + mapY, 0].IntData[0] = k.Value.result;
                recipeWorld.Map[mapX + x, 2 + y + mapY, 0].IntData[2] = 1019;

                recipeWorld.Map[mapX + x, 4 + y + mapY, 0] = new Block(46); // Sign
                recipeWorld.Map[mapX + x, 4 + y + mapY, 0].StringData[0] = ItemData.ReturnItemName(k.Key.i1) + " + " + ItemData.ReturnItemName(k.Key.i2) + " = " + ItemData.ReturnItemName(k.Value.result);

                recipeWorld.Map[mapX + x, 3 + y + mapY, 0] = new Block(16); // Orb left
                recipeWorld.Map[mapX + x, 5 + y + mapY, 0] = new Block(16); // Orb right

                // Adds a grow barrier "wall" at the bottom of the cell
                recipeWorld.Map[mapX + x, 7 + y + mapY, 0] = new Block(82);

                mapX += 1;

                // If it's at the point where it needs to move to the next row, do the wall
                // a wall on the left and right sizes
                if (mapX >= 98)
                {
                    mapX -= 1;


                    recipeWorld.Map[mapX + 1 + x, 0 + y + mapY, 0] = new Block(82);
                    recipeWorld.Map[mapX + 1 + x, 7 + y + mapY, 0] = new Block(82);

                    mapX += 1;
                    l = 0;
                    while (l < 8)
                    {
                        recipeWorld.Map[mapX + 1 + x, l + y + mapY, 0] = new Block(82);
                        l++;
                    }

                    mapX = x + 3;
                    mapY += 7;

                    wallHead = 0;
                    while (wallHead < 8)
                    {
                        recipeWorld.Map[mapX + x, wallHead + y + mapY, 0] = new Block(82);
                        wallHead++;
                    }
                    mapX += 1;

                    recipeWorld.Map[mapX + x, 0 + y + mapY, 0] = new Block(0);
                    recipeWorld.Map[mapX + x, 0 + y + 7 + mapY, 0] = new Block(82);

                    mapX += 1;


                }



            }

            // Closes the last row. Only the first row needs its own top barrier. With no recipes,
            // this puts barriers at column 5, rows 0 and 7.
            if (mapY == 0)
            {
                recipeWorld.Map[mapX + x, 0 + y + mapY, 0] = new Block(82);
                recipeWorld.Map[mapX + x, 7 + y + mapY, 0] = new Block(82);
            } else 
                   {
                recipeWorld.Map[mapX + x, 7 + y + mapY, 0] = new Block(82);
            }


            // Right wall one column past the last filled column.
            mapX += 1;
            int z = 0;
            while (z < 8)
            {
                recipeWorld.Map[mapX + x, z + y + mapY, 0] = new Block(82);
                z++;
            }

            recipeWorld.weatherMachine = WeatherMachine.Space;

            recipeWorld.Map[99, 59, 0] = new Block (38);

            return recipeWorld;
        }
    }
}
